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
            // The workspace (archive) database gets its tables from the ClientContext model when it has none yet;
            // the tree holds no Archive.sql for SqliteHelper to run.
            using (var context = new ClientContext(pSqliteInfo))
                context.Database.EnsureCreated();
        }
        
        public IClientUnitOfWork Get()
        {
            return new ClientUnitOfWork(sqliteInfo);
        }
    }
}
