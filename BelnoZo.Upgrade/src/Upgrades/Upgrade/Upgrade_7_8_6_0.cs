/*
 * Deletes the DefaultMacVirtualDriveType setting from the roaming database.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Removes the defaultMac VirtualDriveType setting
    /// </summary>
    internal class Upgrade_7_8_6_0 : VersionUpgrade {
        public Upgrade_7_8_6_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // Upgrade_5_6_2_26 issues the same delete; when the row is already gone, nothing is
            // removed and no error occurs, so the step returns true.
            queries.Add("DELETE FROM Setting WHERE Name='DefaultMacVirtualDriveType';");
            
            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
