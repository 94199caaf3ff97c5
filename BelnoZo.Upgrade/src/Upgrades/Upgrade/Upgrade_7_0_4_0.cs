/*
 * Deletes a fixed set of settings by name from the roaming Setting table.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Removes settings that are not used anymore
    /// </summary>
    internal class Upgrade_7_0_4_0 : VersionUpgrade {
        public Upgrade_7_0_4_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade()
        {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // Each name is deleted by its own statement, and a name with no row simply deletes
            // nothing. The statements run one after another without a transaction, so if one fails
            // with an error RunQueries does not ignore, the deletes before it stay applied, those
            // after it are skipped and the step returns false.
            queries.Add("DELETE FROM Setting WHERE Name='SyncHelperAddinInstalled';");
            queries.Add("DELETE FROM Setting WHERE Name='CheckSyncHelperFilesDelay';");
            queries.Add("DELETE FROM Setting WHERE Name='Tracking.Term';");
            queries.Add("DELETE FROM Setting WHERE Name='Tracking.Medium';");
            queries.Add("DELETE FROM Setting WHERE Name='Tracking.Content';");
            queries.Add("DELETE FROM Setting WHERE Name='Tracking.Campaign';");
            queries.Add("DELETE FROM Setting WHERE Name='Tracking.Source';");
            queries.Add("DELETE FROM Setting WHERE Name='Tracking.Source';");
            queries.Add("DELETE FROM Setting WHERE Name='TrustedDomains';");
            queries.Add("DELETE FROM Setting WHERE Name='ApiUrl';");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
