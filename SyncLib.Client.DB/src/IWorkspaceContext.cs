using DB.Data;

namespace SyncLib.Client.DB
{
    /// <summary>
    /// The context a WorkspaceUnitOfWork works on (written from its users, WorkspaceContext and
    /// WorkspaceUnitOfWork; no copy of it was in the tree).
    /// </summary>
    public interface IWorkspaceContext : IBraberiaContext
    {
    }
}
