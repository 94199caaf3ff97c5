/*
 * Roaming workspaces: lookup by name, or creation from an id, name and label.
 */
using DB.Client.Entity;
using DB.Repository;
using System;

namespace DB.Client.Repository {
    public interface IWorkspaceRepository : IRepository<Workspace> {
        Workspace GetByName(string pWorkspaceName);
        Workspace CreateWorkspace(Guid id, string name, string lable);
    }
}
