using Utilities;

namespace BelnoZo.Data
{
    /// <summary>
    /// Written from its caller (065 NotificationFactory): the Notification table, with the deletes by account and by
    /// workspace that the factory mirrors into the database.
    /// </summary>
    public class NotificationTable : Table
    {
        private static NotificationTable _table;

        public static NotificationTable getInstance()
        {
            if (_table == null)
            {
                _table = new NotificationTable();
            }

            return _table;
        }

        public void deleteByAccountName(string pAccountName)
        {
            base.delete("AccountName=@0", pAccountName);
        }

        public void deleteByWorkspaceName(string pWorkspaceName)
        {
            base.delete("WorkspaceName=@0", pWorkspaceName);
        }
    }
}
