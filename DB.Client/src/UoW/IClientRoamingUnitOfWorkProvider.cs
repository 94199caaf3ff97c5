/*
 * Supplies a roaming unit of work through a single Get call.
 */
namespace DB.Client.UoW {
    public interface IClientRoamingUnitOfWorkProvider {
        IClientRoamingUnitOfWork Get();
    }
}
