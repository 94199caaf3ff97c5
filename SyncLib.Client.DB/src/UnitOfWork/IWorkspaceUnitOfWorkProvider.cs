/*
 * Hands out a workspace unit of work for a given workspace name.
 */
using SyncLib.DB.UnitOfWork;

namespace SyncLib.Client.DB.UnitOfWork
  {
  public interface IWorkspaceUnitOfWorkProvider
    {
    IWorkspaceUnitOfWork Get(string workspacename);
    }
  }
