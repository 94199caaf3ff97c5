using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade
{
    /// <summary>
    /// Recreate the Workspace table and copy its rows over.
    /// </summary>
    internal class Upgrade_16_0_4_0 : VersionUpgrade {
        public Upgrade_16_0_4_0(VersionInfo info): base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        /// <summary>
        /// The table is rebuilt by renaming the old one and copying its rows over. Because each
        /// query runs on its own, a tolerated error between BEGIN and COMMIT does not roll back the
        /// earlier steps.
        /// </summary>
        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            queries.Add("BEGIN TRANSACTION;");
            queries.Add("ALTER TABLE Workspace RENAME TO Workspace_backup;");
            // Name is UNIQUE, so only the first backup row of each name is copied, and the later
            // rows with that name are left out.
            queries.Add("CREATE TABLE Workspace (ID TEXT PRIMARY KEY NOT NULL, AllowManualRevisions TEXT NOT NULL DEFAULT 'True', AutoConnect TEXT NOT NULL DEFAULT 'True', Email2FolderOnlyAllowTeamMembers TEXT NOT NULL DEFAULT 'False', Label TEXT NOT NULL, Name TEXT UNIQUE NOT NULL, LocalReplicaID TEXT, CreationDstamp TEXT, StorageApiUrl TEXT, WebdavUrl TEXT);");
            queries.Add("INSERT INTO Workspace (ID, AllowManualRevisions, AutoConnect, Email2FolderOnlyAllowTeamMembers, Label, Name, LocalReplicaID, CreationDstamp, StorageApiUrl, WebdavUrl) SELECT ID, AllowManualRevisions, AutoConnect, Email2FolderOnlyAllowTeamMembers, Label, Name, LocalReplicaID, CreationDstamp, StorageApiUrl, WebdavUrl FROM Workspace_backup WHERE rowid IN (SELECT MIN(rowid) FROM Workspace_backup GROUP BY Name);");
            queries.Add("COMMIT;");
            return RunQueries(queries, DatabaseType.Roaming);
        }

    }
}
