/*
 * Gives shared access to the workspace table and looks up a workspace by the local replica it
 * belongs to.
 */
using System.Collections.Generic;
using Utilities;
using Utilities.System;

namespace BelnoZo.Data
{
    public class WorkspaceTable :Table
    {
        private static WorkspaceTable _table;

        public static WorkspaceTable getInstance()
        {
            if(_table == null)
            {
                _table = new WorkspaceTable();
            }

            return _table;
        }

        /// <summary>
        /// Returns the first workspace whose LocalReplicaID equals ID, or null when none does.
        /// </summary>
        public Dictionary<string, string> getByLocalReplica(string ID)
        {
            List<Dictionary<string, string>> data = base.search("LocalReplicaID=@0", ID);

            if (data.Count > 0)
            {
                return data[0];
            }

            return null;
        }
    }
}
