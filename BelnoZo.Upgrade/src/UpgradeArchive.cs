/*
 * Brings an archive SQLite database up to the running client's version by rebuilding its Event
 * table with a Parent column. UpgradeArchiveDatabase drives the steps. It compares the Version row
 * in the Settings table with Settings.ClientVersion, then rebuilds Event in one transaction. Only
 * after a successful rebuild does it write the client version back. A failed rebuild is logged and
 * leaves the stored version unchanged, so the next call tries again. Query results come back
 * through GetRows as dictionaries of strings keyed by column name.
 */
using System.IO;
using log4net;
using BelnoZo.Business;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelnoZo.Upgrade
{
    [Serializable]
    public class UpgradeArchive : MarshalByRefObject
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Upgrade));

        private struct ArchiveVersion
        {
            public string Id;
            public Version Version;
        }

        public static void UpgradeArchiveDatabase(string pDbLocation)
        {
            if (IsUpgradeNeeded(pDbLocation))
            {
                if (Upgrade(pDbLocation))
                {
                    UpdateArchiveVersion(pDbLocation);
                }
            }
        }

        private static bool IsUpgradeNeeded(string pDbLocation)
        {
            var lClientVersion = Settings.ClientVersion;
            // A missing file reports that no upgrade is needed, without opening a connection.
            if (!File.Exists(pDbLocation))
                return false;
            using (var lConn = new SQLiteConnection("Data Source=" + pDbLocation))
            {
                lConn.Open();

                using (var lTrans = lConn.BeginTransaction())
                {
                    if(GetArchiveVersion(lTrans.Connection).Version < lClientVersion)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Inserts a Version row with a fresh GUID when none exists (Id "-1"); otherwise it updates
        /// the existing row by its ID. On error the transaction is rolled back and the exception
        /// rethrown.
        /// </summary>
        private static void UpdateArchiveVersion(string pDbLocation)
        {
            var lClientVersion = Settings.ClientVersion;
            using (var lConn = new SQLiteConnection("Data Source=" + pDbLocation))
            {
                lConn.Open();

                using (var lTrans = lConn.BeginTransaction())
                {
                    try
                    {
                        var lArcVersion = GetArchiveVersion(lTrans.Connection);
                        if (lArcVersion.Id == "-1")
                        {
                            using (var lCmd = new SQLiteCommand("INSERT INTO Settings (ID, Name , Value) VALUES (@Id, 'Version' , @Value)", lConn))
                            {
                                lCmd.Parameters.Add(new SQLiteParameter("@Id", Guid.NewGuid().ToString()));
                                lCmd.Parameters.Add(new SQLiteParameter("@Value", lClientVersion.ToString()));
                                lCmd.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            using (var lCmd = new SQLiteCommand("UPDATE Settings SET Value= @Value WHERE ID = @Id ", lConn))
                            {
                                lCmd.Parameters.Add(new SQLiteParameter("@Id", lArcVersion.Id));
                                lCmd.Parameters.Add(new SQLiteParameter("@Value", lClientVersion.ToString()));
                                lCmd.ExecuteNonQuery();
                            }
                        }

                        lTrans.Commit();
                    }
                    catch (Exception)
                    {
                        lTrans.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Copies Event into event_temp, adds Parent there and rewrites EventType and Parent. It
        /// then drops and recreates Event with the new schema, copies the rows back and drops
        /// event_temp. All steps share one transaction, so any failure restores the original Event
        /// table. The outer catch logs the error and returns false instead of throwing.
        /// </summary>
        private static bool Upgrade(string pDbLocation)
        {
            var lReturn = true;
            try
            {
                using (var lConn = new SQLiteConnection("Data Source=" + pDbLocation))
                {
                    lConn.Open();

                    using (var lTrans = lConn.BeginTransaction())
                    {
                        try
                        {
                            using (var lCmd = new SQLiteCommand("CREATE TABLE event_temp AS SELECT * FROM Event", lTrans.Connection))
                            {
                                lCmd.ExecuteNonQuery();
                            }
                            using (var lCmd = new SQLiteCommand("ALTER TABLE event_temp ADD COLUMN Parent TEXT DEFAULT ''", lTrans.Connection))
                            {
                                try
                                {
                                    lCmd.ExecuteNonQuery();
                                }
                                catch (SQLiteException ex)
                                {
                                    // An existing Parent column is accepted, since event_temp
                                    // copies every Event column and may already have one. Any
                                    // other SQLite error aborts the rebuild.
                                    if (!ex.Message.Contains("duplicate column name: Parent"))
                                        throw;
                                }
                                catch (Exception)
                                {
                                    throw;
                                }
                            }
                            // Must run before DROP TABLE Event, because the new values are read
                            // from Event and written into event_temp.
                            AlterColums(lTrans.Connection);
                            using (var lCmd = new SQLiteCommand("DROP TABLE Event", lTrans.Connection))
                            {
                                lCmd.ExecuteNonQuery();
                            }
                            // The new table makes ID the primary key and Parent NOT NULL. Rows
                            // given Parent by the ALTER above carry '' from its default.
                            using (var lCmd = new SQLiteCommand(GetNewTableCreationString(), lTrans.Connection))
                            {
                                lCmd.ExecuteNonQuery();
                            }
                            // Columns are listed explicitly so each value lands in the matching
                            // position of the recreated table, whatever column order event_temp
                            // got from the copy and the ALTER.
                            using (var lCmd = new SQLiteCommand("INSERT INTO Event SELECT ID, SyncType, SyncStatus, SyncDirection, HighPriority, EventType, NodeType, Path, Parent FROM event_temp", lConn))
                            {
                                lCmd.ExecuteNonQuery();
                            }
                            using (var lCmd = new SQLiteCommand("DROP TABLE event_temp", lTrans.Connection))
                            {
                                lCmd.ExecuteNonQuery();
                            }

                            lTrans.Commit();
                        }
                        catch (Exception)
                        {
                            lTrans.Rollback();
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Upgrade archive failed.");
                Log.Error(ex.Message);
                Log.Info(ex.StackTrace);
                lReturn = false;
            }

            return lReturn;
        }

        /// <summary>
        /// Reads the Event rows, derives the new EventType and Parent for each, and writes the rows
        /// flagged Changed into event_temp.
        /// </summary>
        private static void AlterColums(SQLiteConnection connection)
        {
            UpdateValues(connection);
            UpdateRows(UpdateValues(connection), connection);
        }

        private static string GetNewTableCreationString()
        {
            return
                "CREATE TABLE `Event` (`ID`\tCHAR(36),`SyncType` VARCHAR(50) NOT NULL,`SyncStatus`\tVARCHAR(50) NOT NULL,`SyncDirection`\tVARCHAR(50) NOT NULL,`HighPriority`\tVARCHAR(5) DEFAULT 'False',`EventType`\tVARCHAR(50) NOT NULL,`NodeType`\tVARCHAR(50) NOT NULL,`Path`\tTEXT NOT NULL,`Parent` TEXT NOT NULL,PRIMARY KEY(`ID`))";
        }

        /// <summary>
        /// Each changed row gets its own parameterized UPDATE keyed by ID. It runs on the caller's
        /// connection, so it belongs to the transaction already open there.
        /// </summary>
        private static void UpdateRows(List<NewEvent> updates, SQLiteConnection connection)
        {
            foreach (var lUpdate in updates)
            {
                if (lUpdate.Changed)
                {
                    using (var lCmd = new SQLiteCommand("UPDATE event_temp SET EventType= @EventType , Parent = @Parent WHERE ID = @Id ", connection))
                    {
                        lCmd.Parameters.Add(new SQLiteParameter("@Id", lUpdate.Id));
                        lCmd.Parameters.Add(new SQLiteParameter("@EventType", lUpdate.EventType));
                        lCmd.Parameters.Add(new SQLiteParameter("@Parent", lUpdate.Parent));
                        lCmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Holds one computed row: the new EventType and Parent for an Event ID, plus whether it
        /// needs writing.
        /// </summary>
        private struct NewEvent
        {
            public string Id;
            public string EventType;
            public string Parent;
            public bool Changed;
        }

        /// <summary>
        /// Builds one NewEvent per Event row, in the order the select returns them.
        /// </summary>
        private static List<NewEvent> UpdateValues(SQLiteConnection connection)
        {
            var lRows = GetEventIpgradeRows(connection);
            var lReply = new List<NewEvent>();
            foreach (var lRow in lRows)
            {
                NewEvent lUpdate;
                lUpdate.Id = lRow["ID"];
                lUpdate.EventType = UpgradeEventType(lRow["EventType"]);
                lUpdate.Parent = CalculateParent(lRow["Path"]);
                lUpdate.Changed = lUpdate.EventType != lRow["EventType"] || lUpdate.Parent != lRow["Path"];
                lReply.Add(lUpdate);
            }
            return lReply;
        }

        /// <summary>
        /// Conflict and FailedPath both become DataUpdated. Every other event type, including
        /// unknown ones, passes through unchanged.
        /// </summary>
        private static string UpgradeEventType(string old)
        {
            switch (old)
            {
                case "Conflict":
                {
                    return "DataUpdated";
                }
                case "FailedPath":
                {
                    return "DataUpdated";
                }      
                default:
                    return old;
            }
        }

        private static string CalculateParent(string path)
        {
            return GetParent(path);
        }

        /// <summary>
        /// Example on Windows: "a/b/c.txt" becomes "a\b\c.txt" and yields "a\b"; "a/b/" trims to
        /// "a\b" and yields "a"; "file.txt" has no separator and yields "". Where the separator is
        /// '/', the Replace does nothing and backslashes are not treated as separators.
        /// </summary>
        public static string GetParent(string path)
        {
            var lParent = string.Empty;
            path = path.Replace('/', Path.DirectorySeparatorChar);
            // Trailing separators are removed first, so a folder path returns its parent rather
            // than itself.
            var lPath = path.TrimEnd(new[] {Path.DirectorySeparatorChar});
            if (lPath.Contains(Path.DirectorySeparatorChar))
            {
                var lIndex = lPath.LastIndexOf(Path.DirectorySeparatorChar);
                lParent = lPath.Substring(0, lIndex);
            }
            else
            {
                lParent = "";
            }

            return lParent;
        }

        private static List<Dictionary<string, string>> GetEventIpgradeRows(SQLiteConnection connection)
        {
            using (var lSelectCmd = new SQLiteCommand(String.Format("SELECT Id, Path, EventType FROM Event"), connection))
            {
                return GetRows(lSelectCmd);
            }
        }

        /// <summary>
        /// Only the first matching row is used. A Value that is not a valid version string makes
        /// new Version throw.
        /// </summary>
        private static ArchiveVersion GetArchiveVersion(SQLiteConnection connection)
        {
            var lReply = new ArchiveVersion {Id = "-1", Version = new Version("0.0.0.0")};

            using (var lSelectCmd = new SQLiteCommand(String.Format("SELECT * FROM Settings where Name = 'Version'"), connection))
            {
                var lVersion = GetRows(lSelectCmd);
                if (lVersion.Count > 0)
                {
                    var lRow = lVersion[0];
                    lReply.Id = lRow["ID"];
                    lReply.Version = new Version(lRow["Value"]);
                }
            }
            return lReply;
        }

        /// <summary>
        /// Loads the whole result through a DataTable and turns every cell into its string form,
        /// keyed by the column name SQLite reports. A NULL cell becomes an empty string, since
        /// DBNull's ToString returns one.
        /// </summary>
        private static List<Dictionary<string, string>> GetRows(SQLiteCommand selectCmd)
        {
            var lReply = new List<Dictionary<string, string>>();
            using (var lReader = selectCmd.ExecuteReader())
            using (var lTable = new DataTable())
            {
                lTable.Load(lReader);
                foreach (DataRow lrow in lTable.Rows)
                {
                    var lNewRow = new Dictionary<string, string>();
                    foreach (DataColumn lColumn in lTable.Columns)
                    {
                        lNewRow[lColumn.ColumnName] = lrow[lColumn].ToString();
                    }
                    lReply.Add(lNewRow);
                }
            }
            return lReply;
        }
    }
}
