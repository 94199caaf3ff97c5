/*
 * Sets the roaming SynchronizerVersion setting to a stored value.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Update synchroniser version settings
    /// </summary>
    internal class Upgrade_6_0_8_10 : VersionUpgrade {
        public Upgrade_6_0_8_10(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            queries.Add("UPDATE Setting SET Value='WkAYATeSK5ZsHbSXl/kPyw==' WHERE Name='SynchronizerVersion';");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
