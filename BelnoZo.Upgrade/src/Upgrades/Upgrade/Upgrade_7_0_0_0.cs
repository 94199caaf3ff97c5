/*
 * Removes one SystemIgnore row and updates the TeamIconWin setting, both in the roaming database.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Update icons and remove ignore string
    /// </summary>
    internal class Upgrade_7_0_0_0 : VersionUpgrade {
        public Upgrade_7_0_0_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // The row is chosen by its fixed ID alone; if no row has that ID, the delete removes
            // nothing and raises no error, and the setting update still runs.
            queries.Add("DELETE FROM SystemIgnore WHERE ID = '84f93e01-2f52-427a-bc90-17b91ea17441';");
            queries.Add("UPDATE Setting SET Value='w/Yu8jeb1DdhRds6tEaYgQ==' WHERE Name='TeamIconWin';");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }
}
