/*
 * Creates the Permission table in the roaming database, linking an account, a workspace and a path
 * to a set of flags.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Creates new Permission table.
    /// </summary>
    internal class Upgrade_6_0_2_0 : VersionUpgrade {
        public Upgrade_6_0_2_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // Flags are stored as text 'True'/'False' with 'False' as default, Status defaults to
            // 'None' and AccessType to 'ReadWrite'; only CreationDstamp may be null. If the table
            // exists, the "already exists" error is ignored.
            queries.Add("Create Table Permission ( ID Text Primary Key Not Null, AccountID Text Not Null, WorkspaceID Text Not Null, Path Text Not Null, AllowWidget Text Not Null Default 'False', AllowFolderLink Text Not Null Default 'False', AllowInvite Text Not Null Default 'False', AllowEmail2Folder Text Not Null Default 'False', Status Text Not Null Default 'None', AccessType Text Not Null Default 'ReadWrite', CreationDstamp Text );");
            
            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
