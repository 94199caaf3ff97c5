/*
 * Builds the SQLite connection info for a workspace database named after the workspace inside the
 * archive directory; Init must run before Create.
 */
using System.IO;
using DB.Data.Connection;

namespace SyncLib.Client.DB
{
    public class DBInfoFactory
    {
        private static string ArchiveDir;

        public static void Init(string pArchiveDir)
        {
            ArchiveDir = pArchiveDir;
        }


        public static ISqlLiteInfo Create(string pWorkspaceName)
        {
            // For example, archive directory "/data" and workspace "docs" give "/data/docs.db"
            // where the separator is '/'.
            return new SqliteInfo(string.Format("{0}{1}{2}.db", ArchiveDir, Path.DirectorySeparatorChar, pWorkspaceName), null);
        }
    }
}
