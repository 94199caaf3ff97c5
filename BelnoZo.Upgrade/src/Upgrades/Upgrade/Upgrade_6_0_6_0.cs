/*
 * Adds a SamlType column to the roaming Account table.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Add column for saml type
    /// </summary>
    internal class Upgrade_6_0_6_0 : VersionUpgrade {
        public Upgrade_6_0_6_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // SQLite gives existing rows the default 'Basic' when the column is added; a repeat
            // run's "duplicate column name" error is ignored.
            queries.Add("ALTER TABLE Account ADD COLUMN SamlType TEXT Default 'Basic';");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
