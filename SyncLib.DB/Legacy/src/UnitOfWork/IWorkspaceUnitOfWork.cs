/*
 * Disposable unit of work exposing only the node repository, separate from IBaseUnitOfWork.
 */
using DB.UnifOfWork;
using SyncLib.DB.Repository;
using System;

namespace SyncLib.DB.UnitOfWork
{
    public interface IWorkspaceUnitOfWork: IUnitOfWork, IDisposable
    {
        INodeRepository Nodes { get; }
    }
}
