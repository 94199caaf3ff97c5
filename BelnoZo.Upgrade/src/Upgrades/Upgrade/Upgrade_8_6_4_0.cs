/*
 * Sets FileSystemSyncDelay to '3' on the LocalReplica rows of the roaming database.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Update FileSystem Sync Delay of the local replicas
    /// </summary>
    internal class Upgrade_8_6_4_0 : VersionUpgrade {
        public Upgrade_8_6_4_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade()
        {
            return true;
        }

        protected override bool RoamingUpgrade()
        {
            List<string> queries = new List<string>();
            // With no WHERE clause every row is updated, and the value is stored as the text '3'.
            // Upgrade_6_0_8_4, by contrast, updates LocalReplica in the local database.
            queries.Add("UPDATE LocalReplica SET FileSystemSyncDelay = '3';");
            return RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
