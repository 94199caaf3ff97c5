/*
 * Builds a SQLite connection string from a database path and an optional password, and exposes
 * both values read-only after construction.
 */
using System;
using DB.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace DB.Data.Connection
{
    public class SqliteInfo : ISqlLiteInfo
    {
        public SqliteInfo(string pDatabase)
        {
            Database = pDatabase;

        }
        public SqliteInfo(string pDatabase, string pPassword)
        {
            Database = pDatabase;
            // On Unix the password is never stored and stays null; on other platforms a null or
            // empty password is stored as null.
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                Password = string.IsNullOrEmpty(pPassword) ? null : pPassword;
        }

        public string Database { get; private set; }

        public string Password { get; private set; }
        public string GetConnectionString()
        {
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = Database,
                Password = Password,
            };
            return builder.ConnectionString;

        }
    }
}
