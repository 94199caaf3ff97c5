/*
 * Gives shared access to the permission table and removes its rows in bulk, either for one
 * workspace or for one account.
 */
using System;
using Utilities;
using Utilities.System;

namespace BelnoZo.Data
{
    public class PermissionTable : Table
    {
        private static PermissionTable _table;

        public static PermissionTable getInstance()
        {
            if(_table == null)
            {
                _table = new PermissionTable();
            }

            return _table;
        }

        public void deleteByWorkspaceID(Guid ID)
        {
            base.delete("WorkspaceID=@0", ID.ToString());
        }

        /// <summary>
        /// Deletes every permission row whose AccountID matches, across all workspaces.
        /// </summary>
        public void deleteByAccount(Guid ID)
        {
            base.delete("AccountID=@0", ID.ToString());
        }
    }
}
