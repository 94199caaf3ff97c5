/*
 * Holds Postgres connection settings and renders them as an Npgsql connection string for
 * BraberiaContext's Npgsql branch. The settings come either from separate values or from a
 * pgsql-prefixed string. Pool size, SSL mode and the two EF databases have defaults that the
 * string form can override. Equals compares every setting.
 */
using Npgsql;
using System;

namespace DB.Data.Connection
{
    public class PostgresInfo : IPostgresInfo, IEquatable<PostgresInfo>
    {
        public String Database { get; private set; }

        public String Password { get; private set; }

        public String Host { get; private set; }

        public int Port { get; private set; }

        public string UserName { get; private set; }

        /// <summary>
        /// Default pool size, used when no max pool size key is given; it is written into the
        /// connection string.
        /// </summary>
        public int MaxPoolSize {get;set;} = 795;

        public string TemplateDatabase {get;set;} = "template1";

        // Get adminDatabase for checking if it exists

        public string AdminDatabase {get;set;} = "template1";


        public SslMode SslMode { get; set; } = SslMode.Prefer;

        public PostgresInfo(string pHost, int pPort, string pDatabase, string pUserName, string pPassword)
        {
            this.Host = pHost;
            this.Port = pPort;
            this.Database = pDatabase;
            this.UserName = pUserName;
            this.Password = pPassword;
        }

        /// <summary>
        /// Parses text like pgsql:host=db;port=5432;dbname=app;user=u into Host db, Port 5432,
        /// Database app and UserName u. Only the first colon splits off the scheme, so any later
        /// colons stay in the settings.
        /// </summary>
        public PostgresInfo(string pConnectionString)
        {
            var pieces = pConnectionString.Split(new[] { ':' }, 2);
            if (pieces[0] != "pgsql")
                throw new NotSupportedException("Only Postgres is supported");

            var connStringParams = pieces[1].Split(';');

            foreach (var param in connStringParams)
            {
                // Skips empty segments, such as the one after a trailing semicolon.
                if (String.IsNullOrEmpty(param))
                    continue;
                var kv = param.Split('=');
                string key = kv[0];
                string value = kv[1];
                // Keys match case-insensitively; unknown keys are ignored and leave the defaults
                // in place.
                switch (key.ToLower())
                {
                    case "host":
                        Host = value;
                        break;
                    case "port":
                        Port = int.Parse(value);
                        break;
                    case "dbname":
                        Database = value;
                        break;
                    case "user":
                        UserName = value;
                        break;
                    case "password":
                        Password = value;
                        break;
                    case "max pool size":
                        MaxPoolSize = int.Parse(value);
                        break;
                    case "ef template database":
                        TemplateDatabase = value;
                        break;

                    case "ef admin database":
                        AdminDatabase = value;
                        break;
                        
                    case "ssl mode":
                        // Enum.Parse here is case-sensitive: Require parses, but require throws
                        // ArgumentException.
                        SslMode = (SslMode)Enum.Parse(typeof(SslMode), value);
                        break;
                    default:
                        break;
                }

            }
        }


        /// <summary>
        /// Builds the string anew on each call, so changes made after construction to the settable
        /// properties appear in the result.
        /// </summary>
        public string GetConnectionString()
        {
            NpgsqlConnectionStringBuilder lConnStringBuilder = new NpgsqlConnectionStringBuilder();
            lConnStringBuilder.Host = this.Host;
            lConnStringBuilder.Port = this.Port;
            lConnStringBuilder.Database = this.Database;
            lConnStringBuilder.Username = this.UserName;
            lConnStringBuilder.Password = this.Password;
            lConnStringBuilder.MaxPoolSize = this.MaxPoolSize;
            lConnStringBuilder.SslMode = this.SslMode;
            lConnStringBuilder.EntityAdminDatabase = this.AdminDatabase;
            lConnStringBuilder.EntityTemplateDatabase = this.TemplateDatabase;

            return lConnStringBuilder.ConnectionString;
        }

        public bool Equals(PostgresInfo pInfo)
        {
            // The same reference counts as equal at once. Otherwise all nine settings must match,
            // with strings compared ordinally and case-sensitively.
            if(pInfo != this)
            {
                if(pInfo.Database.Equals(this.Database) && pInfo.Host.Equals(this.Host)
                    && pInfo.MaxPoolSize.Equals(this.MaxPoolSize) && pInfo.Password.Equals(this.Password) 
                    && pInfo.Port.Equals(this.Port) && pInfo.UserName.Equals(this.UserName)
                    && pInfo.AdminDatabase.Equals(this.AdminDatabase) && pInfo.SslMode.Equals(this.SslMode)
                    && pInfo.TemplateDatabase.Equals(this.TemplateDatabase))
                {
                    return true;
                }
                else 
                    return false;
            }
            return true;            
        }
    }
}
