/*
 * Stores ignore patterns per workspace, each with a type and an active flag. It lists, finds and
 * deletes them through the base search and delete.
 */
using System;
using System.Collections.Generic;
using Utilities;
using Utilities.System;

namespace BelnoZo.Data
{
    public class UserIgnoreTable : Table
    {
        private static UserIgnoreTable _table;

        public static UserIgnoreTable getInstance()
        {
            if (_table == null)
            {
                _table = new UserIgnoreTable();
            }

            return _table;
        }

        public List<Dictionary<string, string>> getByWorkspace(Guid ID)
        {
            // The column is written WorkspaceId here and WorkspaceID in the other queries.
            return base.search("WorkspaceId=@0", ID.ToString());
        }

        public List<Dictionary<string, string>> getActiveForWorkspaceID(Guid ID)
        {
            // true.ToString() is "True", so this compares Active with that exact text.
            return base.search("WorkspaceID=@0 AND Active=@1", ID.ToString(), true.ToString());
        }

        public List<Dictionary<string, string>> getByTypeWorkspaceID(String sType, Guid ID)
        {
            return base.search("WorkspaceID=@0 AND Type=@1", ID.ToString(), sType);
        }

        public void deleteByWorkspaceID(Guid ID)
        {
            base.delete("WorkspaceID=@0", ID.ToString());
        }

        /// <summary>
        /// Returns the first row with this exact pattern in the workspace, or null when none
        /// exists.
        /// </summary>
        public Dictionary<string, string> getByPatternAndWorkspaceID(String pattern, Guid ID)
        {
            List<Dictionary<string, string>> data = base.search("WorkspaceID=@0 AND Pattern=@1", ID.ToString(), pattern);

            if(data.Count > 0)
            {
                return data[0];
            }

            return null;
        }

        public void deleteByTypeAndWorkspaceID(String pType, Guid ID) {
            // Type comes first in the argument list here, the reverse of the method's parameter
            // order.
            base.delete("Type=@0 AND WorkspaceID=@1", pType, ID.ToString());
        }
    }
}
