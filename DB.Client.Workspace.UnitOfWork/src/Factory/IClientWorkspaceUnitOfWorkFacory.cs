/*
 * Hands out local and roaming workspace units of work through their interfaces.
 */
using DB.Client.Workspace.UnitOfWork;

namespace DB.Client.Workspace.UnitOfWork.Factory
{
    public interface IClientWorkspaceUnitOfWorkFacory
    {
        IClientLocalWorkspaceUnitOfWork GetLocalUnitOfWork();

        IClientRoamingWorkspaceUnitOfWork GetRoamingUnitOfWork();
    }
}
