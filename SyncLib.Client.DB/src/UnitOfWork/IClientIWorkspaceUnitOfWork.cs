/*
 * Hides the base Nodes member so that it returns the client node repository.
 */
using SyncLib.DB.UnitOfWork;

namespace SyncLib.Client.DB.UnitOfWork
  {
  public interface IClientIWorkspaceUnitOfWork:IWorkspaceUnitOfWork
    {
    new IClientNodeRepository Nodes { get; }
    }
  }
