/*
 * Connection info that produces a connection string; the Postgres form adds host, port, user and
 * pool size.
 */
using System;

namespace DB.Data.Connection
{
    public interface IDbInfo
    {
        String Database { get; }
        String Password { get; }
        String GetConnectionString();
    }

    public interface IPostgresInfo : IDbInfo
    {
        String Host { get; }
        int Port { get; }
        string UserName { get; }

        int MaxPoolSize { get; }
    }

}
