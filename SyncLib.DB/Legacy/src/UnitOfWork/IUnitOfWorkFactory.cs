/*
 * Factory whose Get supplies an IBaseUnitOfWork with its repositories.
 */
namespace SyncLib.DB.UnitOfWork
{
    public interface IUnitOfWorkFactory
    {
        IBaseUnitOfWork Get();
    }
}
