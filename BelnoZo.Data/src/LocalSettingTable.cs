/*
 * Gives lazily created, shared access to a single LocalSettingTable instance; every query and
 * write comes from the Table base class.
 */
using Utilities;
using Utilities.System;

namespace BelnoZo.Data
{
    public class LocalSettingTable :Table
    {
        private static LocalSettingTable _table;

        public static LocalSettingTable getInstance()
        {
            if (_table == null)
            {
                _table = new LocalSettingTable();
            }

            return _table;
        }
    }
}
