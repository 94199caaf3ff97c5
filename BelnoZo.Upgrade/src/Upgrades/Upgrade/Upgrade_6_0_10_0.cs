/*
 * Adds a nullable WebdavUrl column to the roaming Workspace table; existing workspaces get null.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Add colum for webdav url
    /// </summary>
    internal class Upgrade_6_0_10_0 : VersionUpgrade {
        public Upgrade_6_0_10_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // Running this against a table that already has the column fails with "duplicate
            // column name", which RunQueries treats as success.
            queries.Add("ALTER TABLE Workspace ADD COLUMN WebdavUrl TEXT;");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
