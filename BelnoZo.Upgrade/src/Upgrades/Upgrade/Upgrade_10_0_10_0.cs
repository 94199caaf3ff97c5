/*
 * Removes the Notification table from the roaming database and leaves the local database
 * untouched.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Drop the Notification table in roaming
    /// </summary>
    internal class Upgrade_10_0_10_0 : VersionUpgrade {
        public Upgrade_10_0_10_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade()
        {
            return true;
        }

        protected override bool RoamingUpgrade()
        {
            List<string> queries = new List<string>();
            // If the table is already gone, SQLite reports "no such table", which RunQueries
            // ignores, so the step still returns true.
            queries.Add("DROP TABLE Notification;");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }
}
