/*
 * Looks up access-control rows through the base Table search, with account and workspace GUIDs
 * passed in their string form. A row counts as active when its WorkspaceKey is neither NULL nor
 * the empty string, and as inactive otherwise. The active and inactive queries for one ID
 * therefore split that ID's rows between them with no overlap. The getInstance accessor creates
 * one shared instance on first use.
 */
using System;
using System.Collections.Generic;
using Utilities;
using Utilities.System;

namespace BelnoZo.Data {
  public class AclTable : Table {

    private static AclTable _table;

    public static AclTable getInstance() {
      if (_table == null) {
        _table = new AclTable();
      }

      return _table;
    }

    public List<Dictionary<string, string>> getByAccountID(Guid ID) {
      return base.search("AccountID=@0", ID.ToString());
    }

    public List<Dictionary<string, string>> getActiveByAccountID(Guid ID) {
      return base.search("AccountID=@0 AND NOT WorkspaceKey IS NULL AND NOT WorkspaceKey=@1", ID.ToString(), "");
    }

    /// <summary>
    /// Returns the active rows of one workspace that belong to any account except aID.
    /// </summary>
    public List<Dictionary<string, string>> getActiveByOtherAccountIDAndWorkspaceID(Guid aID, Guid wID) {
      return base.search("NOT AccountID=@0 AND NOT WorkspaceKey IS NULL AND NOT WorkspaceKey=@1 AND WorkspaceID=@2", aID.ToString(), "", wID.ToString());
    }

    public List<Dictionary<string, string>> getInActiveByAccountID(Guid ID) {
      return base.search("AccountID=@0 AND (WorkspaceKey IS NULL OR WorkspaceKey=@1)", ID.ToString(), "");
    }

    public List<Dictionary<string, string>> getByWorkspaceID(Guid ID) {
      return base.search("WorkspaceID=@0", ID.ToString());
    }

    public List<Dictionary<string, string>> getActiveByWorkspaceID(Guid ID) {
      return base.search("WorkspaceID=@0 AND WorkspaceKey IS NOT NULL AND NOT WorkspaceKey=@1", ID.ToString(), "");
    }

    public List<Dictionary<string, string>> getInactiveByWorkspaceID(Guid ID) {
      // string.Empty here is the same empty-string value the other queries pass as "" for @1.
      return base.search("WorkspaceID=@0 AND (WorkspaceKey IS NULL OR WorkspaceKey=@1)", ID.ToString(), string.Empty);
    }

    /// <summary>
    /// Returns the first row matching both IDs, or null when the pair has no row. Which row comes
    /// first when several match is left to search.
    /// </summary>
    public Dictionary<string, string> getByAccountIDAndWorkspaceID(Guid aID, Guid wID) {
      List<Dictionary<string, string>> data = base.search("AccountID=@0 AND WorkspaceID=@1", aID.ToString(), wID.ToString());

      if (data.Count > 0) {
        return data[0];
      }

      return null;
    }
  }
}
