/*
 * Sets the roaming ExecuteSyncHandlersAsync setting to a stored value.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Update the setting for async sync handlers
    /// </summary>
    internal class Upgrade_9_0_0_0 : VersionUpgrade {
        public Upgrade_9_0_0_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // The literal equals the one written to MountForAllUsers and AutoHide by earlier
            // steps; an UPDATE that matches no row leaves the table unchanged and counts as
            // success.
            queries.Add("UPDATE Setting SET Value='zBtR9DgDU9iZ6vi45n4aAA==' WHERE Name='ExecuteSyncHandlersAsync';");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
