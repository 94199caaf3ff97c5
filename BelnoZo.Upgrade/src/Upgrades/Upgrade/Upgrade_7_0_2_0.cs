/*
 * Adds a HighPriority column to the roaming SyncPath table and a TwoFactorSecret column to the
 * roaming Account table.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Add columns: HighPriority, TwoFactorSecret
    /// </summary>
    internal class Upgrade_7_0_2_0 : VersionUpgrade {
        public Upgrade_7_0_2_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // Both columns are nullable with no default, so existing rows hold null; a column that
            // already exists triggers the ignored "duplicate column name" error.
            queries.Add("ALTER TABLE SyncPath ADD COLUMN HighPriority TEXT;");
            queries.Add("ALTER TABLE Account ADD COLUMN TwoFactorSecret TEXT;");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
