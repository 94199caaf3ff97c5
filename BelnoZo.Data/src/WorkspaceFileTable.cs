/*
 * Stores file records per workspace. It finds one by file name, lists a workspace's records and
 * deletes them by workspace ID string.
 */
using System;
using System.Collections.Generic;
using Utilities;
using Utilities.System;

namespace BelnoZo.Data
{
    public class WorkspaceFileTable : Table
    {
        private static WorkspaceFileTable _table;

        public static WorkspaceFileTable getInstance()
        {
            if (_table == null)
            {
                _table = new WorkspaceFileTable();
            }

            return _table;
        }

        /// <summary>
        /// The path is matched exactly against FileName. Returns the first match, or null when the
        /// file has no row in the workspace.
        /// </summary>
        public Dictionary<string, string> getByFileNameAndWorkspace(string sPath, string sWorkspaceID)
        {
            List<Dictionary<string, string>> data = base.search("FileName=@0 AND WorkspaceID=@1", sPath, sWorkspaceID);
            if(data.Count > 0 )
            {
                return data[0];
            }

            return null;
        }

        public List<Dictionary<string, string>> getByWorkspaceID(Guid ID)
        {
            return base.search("WorkspaceID=@0", ID.ToString());
        }

        /// <summary>
        /// Takes the workspace ID as a string, unlike getByWorkspaceID, and removes all of its file
        /// rows.
        /// </summary>
        public void DeleteByWorkspace(string sWorkspaceID)
        {
            base.delete("WorkspaceID=@0", sWorkspaceID);
        }
    }
}
