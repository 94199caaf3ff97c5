/*
 * Sets the roaming MountForAllUsers setting to a stored value.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Update setting for all-user mounting
    /// </summary>
    internal class Upgrade_6_0_4_0 : VersionUpgrade {
        public Upgrade_6_0_4_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // The same literal is later written to AutoHide and ExecuteSyncHandlersAsync; an
            // UPDATE that matches no row changes nothing and still succeeds.
            queries.Add("UPDATE Setting SET Value='zBtR9DgDU9iZ6vi45n4aAA==' WHERE Name='MountForAllUsers';");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
