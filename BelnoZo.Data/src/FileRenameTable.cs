/*
 * Stores file rename records per workspace and looks them up by workspace, new name and original
 * path through the base search and delete. A shared instance is created on first getInstance call.
 */
using System;
using System.Collections.Generic;
using Utilities;
using Utilities.System;

namespace BelnoZo.Data
{
    public class FileRenameTable : Table
    {
        private static FileRenameTable _table;

        public static FileRenameTable getInstance()
        {
            if (_table == null)
            {
                _table = new FileRenameTable();
            }

            return _table;
        }

        public List<Dictionary<string, string>> getByWorkspaceID(Guid ID)
        {
            return base.search("WorkspaceID=@0", ID.ToString());
        }

        /// <summary>
        /// strNewFilePath is compared with the NewFileName column, not a path column. Returns the
        /// first match or null.
        /// </summary>
        public Dictionary<string, string> getByWorkspaceIDAndNewFilenameAndFilePath(Guid ID, string strNewFilePath, string strFilePath)
        {
            List<Dictionary<string, string>> data = base.search("WorkspaceID=@0 AND NewFileName=@1 AND FilePath=@2", ID.ToString(), strNewFilePath, strFilePath);

            if (data.Count > 0)
            {
                return data[0];
            }

            return null;
        }

        //multiple data is returned because there may be multiple new filenames for the same original file path
        public List<Dictionary<string, string>> getByWorkspaceIDAndFilePath(Guid ID, string strFilePath)
        {
            // Several rows may share one FilePath, so all matches are kept.
            List<Dictionary<string, string>> data = base.search("WorkspaceID=@0 AND FilePath=@1", ID.ToString(), strFilePath);

            // An empty result becomes null rather than an empty list, so callers must check for
            // null before iterating.
            if (data.Count > 0)
            {
                return data;
            }

            return null;
        }

        /// <summary>
        /// Removes every rename record of the workspace in one delete.
        /// </summary>
        public void deleteByWorkspaceID(Guid ID)
        {
            base.delete("WorkspaceID=@0", ID.ToString());
        }
    }
}
