/*
 * Sets the roaming AutoHide setting and adds a .DocumentRevisions-V100 pattern to the roaming
 * SystemIgnore table.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Add new ignore file pattern & change key value
    /// </summary>
    internal class Upgrade_7_6_10_0 : VersionUpgrade {
        public Upgrade_7_6_10_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // The update runs first; if no AutoHide row exists it changes nothing and the insert
            // still runs. The new row uses the ID ending in 43, and a clash on that ID gives an
            // ignored message.
            queries.Add("UPDATE Setting SET Value='zBtR9DgDU9iZ6vi45n4aAA==' WHERE Name='AutoHide';");
            queries.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17443','\\.DocumentRevisions-V100','Name .DocumentRevisions-V100','1');");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }
    }
}
