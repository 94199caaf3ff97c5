/*
 * Creates a new roaming unit of work, with its own default context, on each Get call.
 */
namespace DB.Client.UoW
{
    public class ClientRoamingUnitOfWorkProvider : IClientRoamingUnitOfWorkProvider
    {
        public IClientRoamingUnitOfWork Get()
        {
            return new ClientRoamingUnitOfWork();
        }
    }
}
