using DB.Data.Connection;

namespace SyncLib.Client.DB
{
    /// <summary>
    /// Returns a new unit of work with a new context on each call; instances are not shared or
    /// cached.
    /// </summary>
    public class ClientUnitOfWorkProvider : IClientUnitOfWorkProvider
    {
        readonly ISqlLiteInfo sqliteInfo;

        public ClientUnitOfWorkProvider(ISqlLiteInfo pSqliteInfo)
        {
            this.sqliteInfo = pSqliteInfo;
        }
        
        public IClientUnitOfWork Get()
        {
            return new ClientUnitOfWork(sqliteInfo);
        }
    }
}
