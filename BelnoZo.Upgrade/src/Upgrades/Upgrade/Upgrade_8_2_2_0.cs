/*
 * Adds an AllowRememberPassword column to the roaming Account table.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Add AllowRememberPassword column for Saml authentincation methods.
    /// </summary>
    internal class Upgrade_8_2_2_0 : VersionUpgrade {
        public Upgrade_8_2_2_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // SQLite only accepts NOT NULL in ADD COLUMN when a non-null default is given, so the
            // 'True' default is needed; existing accounts read 'True'.
            queries.Add("ALTER TABLE Account ADD COLUMN AllowRememberPassword TEXT NOT NULL Default 'True';");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
