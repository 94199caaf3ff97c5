/*
 * Gives lazily created, shared access to a single SettingTable instance; every query and write
 * comes from the Table base class.
 */
using Utilities;
using Utilities.System;

namespace BelnoZo.Data
{
    public class SettingTable : Table
    {
        private static SettingTable _table;

        public static SettingTable getInstance()
        {
            if (_table == null)
            {
                _table = new SettingTable();
            }

            return _table;
        }
    }
}
