/*
 * Abstract EF Core context that picks its database provider from the connection info passed to its
 * constructor. Postgres info selects Npgsql with retries, and SQLite info selects SQLite. It also
 * runs raw SQL through the context's database and reads a single integer from hand-written count
 * queries.
 */
using System;
using System.Data.SQLite;
using Microsoft.EntityFrameworkCore;
using DB.Data.Connection;
using System.Data.Common;

namespace DB.Data
{
    public abstract class BraberiaContext : DbContext, IBraberiaContext
    {
        private readonly IDbInfo DBInfo;

        /// <summary>
        /// Leaves DBInfo null, so OnConfiguring matches neither branch and only the passed options
        /// configure the provider.
        /// </summary>
        public BraberiaContext(DbContextOptions options) : base(options) { }

        public BraberiaContext(ISqlLiteInfo pDBInfo)
        {
            DBInfo = pDBInfo;
        }

        public BraberiaContext(IPostgresInfo pDBInfo)
        {
            DBInfo = pDBInfo;
        }

        public void RunSql(string pSql)
        {
            Database.ExecuteSqlRaw(pSql);
        }

        public int ExecuteSqlCommand(string sql, params object[] parameters)
        {
            return Database.ExecuteSqlRaw(sql, parameters);
        }


        protected override void OnConfiguring(DbContextOptionsBuilder pOptionsBuilder)
        {
            if (DBInfo is IPostgresInfo)
            {
                pOptionsBuilder.UseNpgsql(DBInfo.GetConnectionString(), builder =>
                {
                    // Retries a failing operation up to 5 times, waiting at most 500 ms between
                    // tries; null adds no extra error codes to retry on.
                    builder.EnableRetryOnFailure(5, TimeSpan.FromMilliseconds(500), null);
                });
            }
            else if (DBInfo is ISqlLiteInfo)
            {
                pOptionsBuilder.UseSqlite(DBInfo.GetConnectionString());
            }
        }

        /// <summary>
        /// Opens the context's own connection, runs pSql as a scalar and parses the value's text. A
        /// COUNT returning 42 gives 42, while text such as 4.5 throws.
        /// </summary>
        public int CustomCountQuery(string pSql)
        {
            int lResult = 0;
            DbConnection lConnection = this.Database.GetDbConnection();
            lConnection.Open();

            using (var lDbCommand = lConnection.CreateCommand())
            {
                lDbCommand.CommandText = pSql;
                // Should always contain a result
                if (int.TryParse(lDbCommand.ExecuteScalar().ToString(), out int lCount))
                {
                    lResult = lCount;
                }
                else
                {
                    lConnection.Close();
                    throw new Exception("Failed to run query " + pSql);
                }
            }

            lConnection.Close();

            return lResult;
        }
    }
}
