/*
 * Hands out a unit of work for either the local store or the roaming store.
 */
using DB.Client.UoW;
using DB.Client.UoW.Local;

namespace DB.Client.Factory {
    public interface IClientUnitOfWorkFacory {
        IClientLocalUnitOfWork GetLocalUnitOfWork();
        IClientRoamingUnitOfWork GetRoamingUnitOfWork();
    }
}
