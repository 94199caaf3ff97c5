/*
 * Adds a notification to the base table's lost-record cleanup. After the base deletes lost
 * records, subscribers learn which rows went.
 */
using System.Collections.Generic;
using Utilities;
using Utilities.System;

namespace BelnoZo.Data {
  public class LocalReplicaTable : Table {
    private static LocalReplicaTable _table;

    public static LocalReplicaTable getInstance() {
      if (_table == null) {
        _table = new LocalReplicaTable();
      }

      return _table;
    }

    public event DatabaseInconsistenciesFixedEventHandler DatabaseInconsistenciesFixed;

    public delegate void DatabaseInconsistenciesFixedEventHandler(List<Dictionary<string, string>> arrDeletedLocalData, List<Dictionary<string, string>> arrAddedLocalData);

    /// <summary>
    /// Calls the base deletion first, then, only if a handler is attached, raises
    /// DatabaseInconsistenciesFixed with the lost records as deleted data and null as added data.
    /// </summary>
    protected override void deleteLostRecords(List<Dictionary<string, string>> lstLostRecords)
    {
      base.deleteLostRecords(lstLostRecords);
      if (DatabaseInconsistenciesFixed != null)
      {
        DatabaseInconsistenciesFixed(lstLostRecords, null);
      }
    }
  }
}
