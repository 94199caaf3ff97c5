/*
 * Adds header image, header color and link color columns to the roaming Account table.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Add color theming columns.
    /// </summary>
    internal class Upgrade_8_2_4_0 : VersionUpgrade {
        public Upgrade_8_2_4_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // All three are nullable without defaults, so existing rows hold null. Each ALTER runs
            // separately: if one hits an error not in RunQueries' ignore list, the ones after it
            // are not run.
            queries.Add("ALTER TABLE Account ADD COLUMN HeaderImage TEXT;");
            queries.Add("ALTER TABLE Account ADD COLUMN HeaderColor TEXT;");
            queries.Add("ALTER TABLE Account ADD COLUMN LinkColor TEXT;");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
