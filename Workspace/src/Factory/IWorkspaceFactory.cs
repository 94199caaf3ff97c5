/*
 * Declares a generic factory that builds a workspace from an ID and a creation descriptor, with
 * constraints that bind the workspace type to its vault type.
 */
using System;
using Vault;

namespace Workspace.Factory
{
    public interface IWorkspaceFactory
                    <WorkspaceType, 
                    VaultType, 
                    Descriptor> 
        where WorkspaceType : class, IWorkspace<VaultType> 
        where VaultType : class, IVault  
        where Descriptor : class, IWorkspaceCreateDescriptor
    {
        WorkspaceType CreateWorkspace(
            Guid ID, 
            Descriptor vaultDescriptor);
    }
}
