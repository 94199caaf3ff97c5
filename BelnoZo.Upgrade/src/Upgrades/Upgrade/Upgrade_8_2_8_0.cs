/*
 * Sets the roaming MaxFileChangePercentage setting.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Update synchroniser error tolerance settings
    /// </summary>
    internal class Upgrade_8_2_8_0 : VersionUpgrade {
        public Upgrade_8_2_8_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // The stored value is the same literal Upgrade_7_8_2_0 writes to MaxSyncErrorCount; if
            // no row has this name the UPDATE changes nothing and the step still returns true.
            queries.Add("UPDATE Setting SET Value='6B1kE1+f5bngnm4BEuHznw==' WHERE Name='MaxFileChangePercentage';");
            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
