/*
 * Adds a password salt column to the local Account table and two authentication columns to the
 * roaming Account table, so both databases are changed by this step.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Add column for passwords salts
    /// </summary>
    internal class Upgrade_6_0_0_0 : VersionUpgrade {
        public Upgrade_6_0_0_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            List<string> queries = new List<string>();
            // If the column already exists, the "duplicate column name" error is ignored.
            queries.Add("ALTER TABLE Account ADD COLUMN PwdSalt TEXT;");

            return this.RunQueries(queries, DatabaseType.Local);
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // Rows already present read the default 'Password' for AuthMethod; SamlUsername stays
            // null.
            queries.Add("ALTER TABLE Account ADD COLUMN AuthMethod TEXT Default 'Password';");
            queries.Add("ALTER TABLE Account ADD COLUMN SamlUsername TEXT;");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
