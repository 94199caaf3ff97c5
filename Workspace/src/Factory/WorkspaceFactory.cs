/*
 * Abstract base for workspace factories that keeps the interface's generic constraints and leaves
 * CreateWorkspace to subclasses; its constructor is protected, so only derived types can
 * instantiate it.
 */
using System;
using Vault;

namespace Workspace.Factory
{
    public abstract class WorkspaceFactory
    <WorkspaceType, VaultType, Descriptor>
    : IWorkspaceFactory<WorkspaceType, VaultType, Descriptor>
    where WorkspaceType: class, IWorkspace<VaultType>
    where VaultType: class, IVault 
    where Descriptor : class, IWorkspaceCreateDescriptor
    {
        protected WorkspaceFactory ()
        {
        }

        public abstract WorkspaceType CreateWorkspace(Guid ID, Descriptor vaultDescriptor);
    }
}
