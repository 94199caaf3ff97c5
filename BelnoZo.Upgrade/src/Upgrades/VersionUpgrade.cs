/*
 * Base class for one upgrade step: a subclass supplies SQL for the roaming and local databases,
 * and Run applies each part only when that database's stored version is below the step's version,
 * then records the new version in Business.Settings. RunQueries opens a SQLite connection for each
 * call and runs its statements one by one, counting certain errors about changes already present
 * as success.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using ErrorHandling;
using DaldeNor;

namespace BelnoZo.Upgrade.Upgrades {
    internal abstract class VersionUpgrade {
        protected readonly VersionInfo VersionInfo;

        public VersionUpgrade(VersionInfo info) {
            this.VersionInfo = info;
        }

        protected abstract bool LocalUpgrade();

        protected abstract bool RoamingUpgrade();

        public virtual Version GetVersion() {
            return new Version(this.GetType().Name.Replace("Upgrade_","").Replace('_','.'));
        }

        public bool Run() {
            bool retVal = true;
            if(this.VersionInfo.RoamingVersion < this.GetVersion()) {
                retVal = this.RoamingUpgrade();
                // The version is stored after RoamingUpgrade returns, whatever it returned.
                Business.Settings.RoamingDatabaseVersion = this.GetVersion();
            }

            if(this.VersionInfo.LocalVersion < this.GetVersion()) {
                // Calling LocalUpgrade first keeps it running even after a roaming failure. If
                // only the local database needs this step, retVal starts true, so the result is
                // that of LocalUpgrade alone.
                retVal = this.LocalUpgrade() && retVal;
                Business.Settings.LocalDatabaseVersion = this.GetVersion();
            }

            return retVal;
        }

        /// <summary>
        /// True when either database is older than this step, which matches the two conditions
        /// checked in Run.
        /// </summary>
        public virtual bool Required() {
            return this.VersionInfo.RoamingVersion < this.GetVersion() || this.VersionInfo.LocalVersion < this.GetVersion();
        }

        protected bool RunQueries(List<string> queries, DatabaseType databaseType) {
            // An empty list returns true without opening a connection.
            if(queries.Count > 0) {
                SQLiteConnection connection = new SQLiteConnection(this.VersionInfo.GetConnectionString(databaseType));
                connection.Open();

                foreach(string query in queries) {
                    try {
                        DbCommand cmd = new SQLiteCommand(connection);
                        cmd.CommandText = query;
                        cmd.ExecuteNonQuery();
                    } catch(Exception e) { 
                        // These messages match changes already present, such as an existing
                        // column, table or key, or a table already dropped; they count as success
                        // and the loop moves on to the next statement.
                        if(!e.Message.Contains("UNIQUE constraint failed:") && !e.Message.Contains("duplicate column name") && !e.Message.Contains("column Name is not unique") && !e.Message.Contains("column ID is not unique") && !e.Message.Contains("already exists") && !e.Message.Contains("no such table")) {
                            Singleton<ErrorReportManager>.Instance.Report(LogCode.ClientUpgradeFailed, "Client SQL upgrade (partly) failed.", e);
                            // Earlier statements in the list stay applied because no transaction
                            // wraps them, and the later ones are not run.
                            return false;
                        }
                    }
                }

            }
            return true;
        }
    }

}
