/*
 * Declares a workspace collection that adds critical cancellation and membership operations to the
 * info-update contract: enumerating, adding, removing by name or instance, and looking up by name
 * or ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DaldeNor;
using Vault;
using Workspace.Factory;
using Workspace.Info;

namespace Workspace
{
    public interface IWorkspaces <WorkspaceType, VaultType>
    :IWorkspacesInfo<WorkspaceType, VaultType>, ICriticalCancelation
    where WorkspaceType : class, IWorkspace<VaultType> 
    where VaultType : class, IVault  
    {
        IEnumerable<WorkspaceType> GetAllWorkspaces ();

        Boolean Add (WorkspaceType workspace);
        Boolean Remove (string name);
        Boolean Remove (WorkspaceType workspace);

        WorkspaceType GetByName (string name);
        WorkspaceType GetByID (Guid id);
    }
}
