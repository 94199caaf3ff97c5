/*
 * Sets the roaming MaxSyncErrorCount and MaxFilePathSyncErrorCount settings to stored values.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Update synchroniser error tolerance settings
    /// </summary>
    internal class Upgrade_7_8_2_0 : VersionUpgrade {
        public Upgrade_7_8_2_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // The first value is the same literal that Upgrade_8_2_8_0 later writes to
            // MaxFileChangePercentage; an UPDATE that matches no row changes nothing and the step
            // still returns true.
            queries.Add("UPDATE Setting SET Value='6B1kE1+f5bngnm4BEuHznw==' WHERE Name='MaxSyncErrorCount';");
            queries.Add("UPDATE Setting SET Value='TT7pNrt4MYziwGUWm1OceQ==' WHERE Name='MaxFilePathSyncErrorCount';");
            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
