/*
 * Keeps one shared SystemIgnoreTable, created on the first getInstance call and returned on later
 * calls.
 */
using Utilities;

namespace BelnoZo.Data {

    public class SystemIgnoreTable : Table {

        private static SystemIgnoreTable _table;
        public static SystemIgnoreTable getInstance() {
            if (_table == null) {
                _table = new SystemIgnoreTable();
            }
            return _table;
        }

    }

}
