/*
 * Deletes the DefaultMacVirtualDriveType row from the roaming Setting table; the local database is
 * not touched.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Removes the defaultMac VirtualDriveType setting
    /// </summary>
    internal class Upgrade_5_6_2_26 : VersionUpgrade {
        public Upgrade_5_6_2_26(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // A missing row leaves nothing to delete and raises no error; Upgrade_7_8_6_0 issues
            // the same delete at a later version.
            queries.Add("DELETE FROM Setting WHERE Name = 'DefaultMacVirtualDriveType';");

            return RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
