/*
 * Tracks sync paths per workspace, each with a status, sync direction, type and priority flag.
 * Reads build a SELECT from a where clause and run it through getDataList. Writes go through
 * executeNonQuery or the base delete. Child-path queries match on FileName prefixes with LIKE,
 * escaping the given path so its literal characters cannot act as wildcards. cleanUp removes rows
 * whose workspace no longer exists.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Utilities;
using Utilities.System;

namespace BelnoZo.Data {
  public class SyncPathTable : Table {
    private static SyncPathTable _table;

    public static SyncPathTable getInstance() {
      if (_table == null) {
        _table = new SyncPathTable();
      }

      return _table;
    }

    const String SELECTBASE = "SELECT * FROM SyncPath WHERE {0}";

    private List<Dictionary<string, string>> getDataListWithWhere(string @where, params string[] args) {
      string select = string.Format(SELECTBASE, where);
      return getDataList(select, args);
    }

    public List<Dictionary<string, string>> getHighPriorityPathsByWorkspaceAndStatusAndSyncDirection(string objWSID, string status, string pDirection) {
      // Matches HighPriority stored as either 'True' or 'true', covering both casings of the flag
      // text.
      return getDataListWithWhere("WorkspaceID=@0 AND Status=@1 AND Syncdirection=@2 AND (HighPriority='True' OR HighPriority='true')", objWSID, status, pDirection);
    }

    public List<Dictionary<string, string>> getByWorkspaceAndStatusAndSyncDirection(string objWSID, string status, string pDirection) {
      return getDataListWithWhere("WorkspaceID=@0 AND Status=@1 AND Syncdirection=@2", objWSID, status, pDirection);
    }

    public int countByWorkspaceAndStatusAndSyncDirection(string objWSID, string status, string pDirection) {
      List<Dictionary<string, string>> data = getDataList("SELECT COUNT(Id) FROM SyncPath WHERE WorkspaceID=@0 AND Status=@1 AND Syncdirection=@2", objWSID, status, pDirection);
      // COUNT returns one row with one column, so the first value of the first row is the count,
      // parsed as an int.
      return Int32.Parse(data.First().Values.First());
    }

    public List<Dictionary<string, string>> getByWorkspaceAndStatus(string objWSID, string status) {
      return getDataListWithWhere("WorkspaceID=@0 AND Status=@1", objWSID, status);
    }

    public List<Dictionary<string, string>> getByWorkspaceAndType(string objWSID, string type) {
      return getDataListWithWhere("WorkspaceID=@0 AND Type=@1", objWSID, type);
    }

    public List<Dictionary<string, string>> getByWorkspace(string objWSID) {
      return getDataListWithWhere("WorkspaceID=@0", objWSID);
    }

    public Dictionary<string, string> getParentPath(string objWSID, string strPath) {
      // Finds the closest ancestor row. For strPath "/a/b/c.txt" with rows "/a" and "/a/b", both
      // satisfy the LIKE test (using the separator shown as "/"). Ordering by descending length
      // picks "/a/b". Returns null when no ancestor is stored.
      return getDataListWithWhere("WorkspaceID=@0 AND @1 LIKE FileName || '" + Path.DirectorySeparatorChar + "%' ORDER BY LENGTH(Filename) DESC LIMIT 1", objWSID, strPath).FirstOrDefault();
    }

    public Dictionary<string, string> getByWorkspaceAndPath(string objWSID, string strPath) {
      // SingleOrDefault gives null for no match and throws if more than one row has this FileName
      // in the workspace.
      return getDataListWithWhere("WorkspaceID=@0 AND FileName=@1", objWSID, strPath).SingleOrDefault();
    }

    public void deleteByWorkspaceID(Guid ID) {
      base.delete("WorkspaceID=@0", ID.ToString());
    }

    public void deleteByWorkspaceIDAndStatus(Guid ID, String sStatus) {
      base.delete("WorkspaceID=@0 AND Status=@1", ID.ToString(), sStatus);
    }

    public void update(IEnumerable<string> ids, String status) {
      string[] arrIds = ids.ToArray();
      // Numbers the IDs as parameters and puts the status last. For ids ["5","9"] the SQL is
      // "UPDATE SyncPath SET Status = @2 WHERE ID IN (@0,@1);" with args ["5","9",status].
      executeNonQuery(string.Format("UPDATE SyncPath SET Status = @{0} WHERE ID IN ({1});", arrIds.Length, String.Join(",", arrIds.Select((ps, i) => String.Format("@{0}", i)))), arrIds.Concat(new[] { status }).ToArray());
    }

    protected override void cleanUp()
    {
        base.cleanUp();
        // After the base cleanup, deletes sync paths whose WorkspaceID is absent from the
        // Workspace table qualified by _ROAMING.
        base.delete(string.Format("WorkspaceID not in (select ID from {0}.Workspace)", _ROAMING));
    }

    public void updateAllStatusesTo(string status) {
      executeNonQuery("UPDATE SyncPath SET Status = @0;", status);
    }

    public void updateFor(string wsID, string status) {
      executeNonQuery("UPDATE SyncPath SET Status = @0 WHERE WorkspaceID=@1;", status, wsID);
    }

    public void ResetPriority() {
      // false formats as "False", so every row gets 'False' and no longer matches the
      // high-priority query.
      executeNonQuery(string.Format("UPDATE SyncPath SET HighPriority = '{0}';", false));
    }

    public int getChildPathCount(string objWSID, string strPath, string pDirection)
    {
      String query = "SELECT COUNT(Id) FROM SyncPath WHERE WorkspaceID =@0 AND Syncdirection=@1 AND " +
                            "FileName LIKE @2 ESCAPE '!'";
      List<Dictionary<string, string>> data;
      // The pattern is the escaped path plus the separator and %, so only descendants match, not
      // the path itself or a sibling. For "a_b" this gives "a!_b" + separator + "%", which
      // excludes "a_bc".
      data = getDataList(query, objWSID, pDirection, String.Format("{0}{1}%", escapeLike(strPath), Path.DirectorySeparatorChar));
      return Int32.Parse(data.First().Values.First());
    }

    public List<Dictionary<string, string>> getNonFailedChildrenByWorkspaceAndDirection(string objWSID, string strPath, string strDirection) {
      // 'FailedPath' rows are left out, using the same descendant pattern as getChildPathCount.
      return getDataListWithWhere("WorkspaceID=@0 AND Syncdirection=@1 AND Type != 'FailedPath' AND FileName LIKE @2 ESCAPE '!'", objWSID, strDirection, String.Format("{0}{1}%", escapeLike(strPath), Path.DirectorySeparatorChar));
    }

    public void deleteNonFailedChildrenByWorkspaceAndDirection(string strWSID, string strPath, string strDirection) {
      delete("WorkspaceID=@0 AND Syncdirection=@1 AND Type != 'FailedPath' AND FileName LIKE @2 ESCAPE '!'",
        strWSID, strDirection, String.Format("{0}{1}%", escapeLike(strPath), Path.DirectorySeparatorChar));
    }

    private static string escapeLike(string value) {
      // "!" is doubled first so the escapes added for % and _ are not escaped again. "50%_!"
      // becomes "50!%!_!!".
      return value.Replace("!", "!!").Replace("%", "!%").Replace("_", "!_");
    }
  }
}
