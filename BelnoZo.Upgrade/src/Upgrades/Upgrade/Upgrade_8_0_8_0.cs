/*
 * Inserts the .Sync ignore row with the ID ending in 45 into the roaming database.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Add new ignore file pattern
    /// </summary>
    internal class Upgrade_8_0_8_0 : VersionUpgrade {
        public Upgrade_8_0_8_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // When Upgrade_8_0_5_0 has already placed a row with this ID and the ID rejects
            // duplicates, the UNIQUE or "not unique" error is ignored and the existing row is
            // kept.
            queries.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17445','\\.Sync','Name .Sync','1');");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }
    }
}
