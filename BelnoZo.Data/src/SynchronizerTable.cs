/*
 * Gives lazily created, shared access to a single SynchronizerTable instance; every query and
 * write comes from the Table base class.
 */
using Utilities;
using Utilities.System;

namespace BelnoZo.Data
{
    public class SynchronizerTable : Table
    {
        private static SynchronizerTable _table;

        public static SynchronizerTable getInstance()
        {
            if (_table == null)
            {
                _table = new SynchronizerTable();
            }

            return _table;
        }
    }
}
