/*
 * Gives lazily created, shared access to a single AccountTable instance; every query and write it
 * offers comes from the Table base class.
 */
using Utilities;
using Utilities.System;

namespace BelnoZo.Data
{
    public class AccountTable : Table
    {
        private static AccountTable _table;

        public static AccountTable getInstance()
        {
            if (_table == null)
            {
                _table = new AccountTable();
            }

            return _table;
        }

    }
}
