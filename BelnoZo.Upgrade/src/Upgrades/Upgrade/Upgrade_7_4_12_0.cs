using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Adding indexed column in the local database to indicate if workspace should be indexed for search purposes.
    /// </summary>
    internal class Upgrade_7_4_12_0 : VersionUpgrade {
        public Upgrade_7_4_12_0(VersionInfo info) : base(info) { }

        /// <summary>
        /// Rows that already exist get 'True', and the update then clears the flag for workspaces
        /// that have a non-empty SynchronizerID.
        /// </summary>
        protected override bool LocalUpgrade()
        {
            List<string> queries = new List<string>();
            queries.Add("ALTER TABLE Workspace ADD COLUMN Indexed Text DEFAULT 'True';");
            queries.Add("Update Workspace SET Indexed = 'False' WHERE SynchronizerID != '';");

            return this.RunQueries(queries, DatabaseType.Local);
        }

        protected override bool RoamingUpgrade() {
            return true;
        }

    }

}
