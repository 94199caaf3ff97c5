using DB.Client.UoW;
using DB.Client.UoW.Local;

namespace DB.Client.Factory
{
    /// <summary>
    /// Units of work on the default local.db and roaming.db, as Client.Settings (046) is given them.
    /// Written from its users; the tree has no implementation.
    /// </summary>
    public class ClientUnitOfWorkFactory : IClientUnitOfWorkFacory
    {
        public IClientLocalUnitOfWork GetLocalUnitOfWork() => new ClientLocalUnitOfWork();

        public IClientRoamingUnitOfWork GetRoamingUnitOfWork() => new ClientRoamingUnitOfWork();
    }
}
