/*
 * Stores folder rename records per workspace, lists them by workspace, finds one by its new folder
 * path and removes them all for a workspace, using the base search and delete.
 */
using System;
using System.Collections.Generic;
using Utilities;
using Utilities.System;

namespace BelnoZo.Data
{
    public class FolderRenameTable : Table
    {
        private static FolderRenameTable _table;

        public static FolderRenameTable getInstance()
        {
            if (_table == null)
            {
                _table = new FolderRenameTable();
            }

            return _table;
        }

        public List<Dictionary<string, string>> getByWorkspaceID(Guid ID)
        {
            return base.search("WorkspaceID=@0", ID.ToString());
        }

        /// <summary>
        /// Returns the first row whose NewFolderPath equals the argument within the workspace, or
        /// null when none matches.
        /// </summary>
        public Dictionary<string, string> getByWorkspaceIDAndNewFolderPath(Guid ID, string strNewFolderPath)
        {
            List<Dictionary<string, string>> data = base.search("WorkspaceID=@0 AND NewFolderPath=@1", ID.ToString(), strNewFolderPath);

            if (data.Count > 0)
            {
                return data[0];
            }

            return null;
        }

        public void deleteByWorkspaceID(Guid ID)
        {
            base.delete("WorkspaceID=@0", ID.ToString());
        }
    }
}
