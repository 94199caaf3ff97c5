/*
 * Deletes the Connector setting from the roaming database, but only when running on Mac.
 */
using System.Collections.Generic;
using DaldeNor;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Removes the Connector setting (only on Mac)
    /// </summary>
    internal class Upgrade_5_6_2_30 : VersionUpgrade {
        public Upgrade_5_6_2_30(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            if(DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Mac) {
                List<string> queries = new List<string>();
                queries.Add("DELETE FROM Setting WHERE Name = 'Connector';");
                return RunQueries(queries, DatabaseType.Roaming);
            }
            return true;
        }

    }

}
