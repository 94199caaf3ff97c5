/*
 * Mirrors the Workspace, PathStatus, Ignore and ShellSetting tables of a SQLite file in observable
 * collections on one shared instance, and writes edits back in batches. Init recreates the
 * database from a file of create statements. It must run before Instance is first read, because
 * the constructor loads every table from the path Init stores. After loading, the constructor
 * subscribes to each collection's add/remove and item-property events, and these append the
 * affected items to per-table added, updated and removed lists. SaveChanges turns those lists into
 * parameterized INSERT, UPDATE and DELETE statements in one transaction, empties the lists, and
 * raises ChangesSaved when the commit succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ShellExtension.Data;
using Logging;

namespace Utilities
{
    /// <summary>
    /// Only one instance exists, reached through Instance. The constructor is private, so every
    /// caller shares the same collections, pending lists and ignore snapshots.
    /// </summary>
    public class ShellDataContextOSX
    {
        #region Private fields
        private static global::Logging.ILog Log = global::Logging.LogManager.GetClassLogger(typeof(ShellDataContextOSX));
        /// <summary>
        /// Only SaveChanges takes this lock, so two saves never interleave their statements. The
        /// handlers that fill the pending lists, and InitData, run without it.
        /// </summary>
        private static object LOCK = new object();

        /// <summary>
        /// Created on the first read of Instance.
        /// </summary>
        private static ShellDataContextOSX _instance;
        /// <summary>
        /// Set by Init and read by ConnectionString each time a connection is built. It stays null
        /// until Init runs.
        /// </summary>
        private static string _dbLocation;

        /// <summary>
        /// Pending changes for one table. The collection handlers fill these lists and ClearCache
        /// empties them. An item can sit in several lists, and in an updated list more than once,
        /// because each item property change appends it again.
        /// </summary>
        private List<Workspace> _workspacesRemoved;
        private List<Workspace> _workspacesUpdated;
        private List<Workspace> _workspacesAdded;

        /// <summary>
        /// Same scheme for PathStatus items. Their statements pick a row by SyncPath together with
        /// WorkspaceID.
        /// </summary>
        private List<PathStatus> _pathStatusesRemoved;
        private List<PathStatus> _pathStatusesUpdated;
        private List<PathStatus> _pathStatusesAdded;

        /// <summary>
        /// Same scheme for Ignore items. Updates also look up the snapshot held in _ignoresStored.
        /// </summary>
        private List<Ignore> _ignoresRemoved;
        private List<Ignore> _ignoresUpdated;
        private List<Ignore> _ignoresAdded;
        // The pattern and workspace of each ignore as its row holds them, by which its update finds the row.
        private ConditionalWeakTable<Ignore, Ignore> _ignoresStored;

        /// <summary>
        /// Same scheme for ShellSetting items. Their statements pick a row by Name.
        /// </summary>
        private List<ShellSetting> _shellSettingsRemoved;
        private List<ShellSetting> _shellSettingsUpdated;
        private List<ShellSetting> _shellSettingsAdded;
        #endregion

        /// <summary>
        /// Builds the instance lazily. Building it reads every table, so the first read of this
        /// property opens the database at the path Init stored.
        /// </summary>
        public static ShellDataContextOSX Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ShellDataContextOSX();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Static, and raised with the shared instance as sender. It fires only after a SaveChanges
        /// whose transaction committed.
        /// </summary>
        public static event EventHandler ChangesSaved;

        /// <summary>
        /// Replaces any file at dbLocation with an empty database, runs each line of
        /// createStatementsLocation as one SQL statement, then calls CleanUp. The file is read line
        /// by line, so a statement spread over several lines would be split into separate
        /// fragments. A failure is logged and rethrown, so the method either returns true or
        /// throws.
        /// </summary>
        public static bool Init(string dbLocation, string createStatementsLocation)
        {
            _dbLocation = dbLocation;
            var result = !File.Exists(_dbLocation);
            if (File.Exists(_dbLocation))
            {
                File.Delete(_dbLocation);
            }

            // CreateFile writes an empty database file. All tables come from the statements run
            // below.
            SQLiteConnection.CreateFile(_dbLocation);

            using (var con = new SQLiteConnection { ConnectionString = ConnectionString })
            {
                try
                {
                    con.Open();
                    // Select is lazy, so each SQLiteCommand is created only when the foreach
                    // reaches its line. Statements therefore run in file order, which lets later
                    // lines depend on earlier ones.
                    var commands = File.ReadAllLines(createStatementsLocation)
                        .Select(cmdText => new SQLiteCommand(cmdText, con));

                    foreach (var command in commands)
                    {
                        command.ExecuteNonQuery();
                    }
                    result = true;
                }
                catch (Exception e)
                {
                    Log.Error("Create database failed:", e);
                    throw;
                }
                finally
                {
                    con.Close();
                }
            }

            // CleanUp reads Instance. On the first Init, this builds the instance and loads the
            // freshly created tables into the collections before the DELETEs run, and the
            // collections keep whatever they loaded.
            CleanUp();

            return result;
        }

        /// <summary>
        /// Runs the deletions through the shared instance, creating it first if needed.
        /// </summary>
        public static void CleanUp()
        {
            Instance.CleanUpDB();
        }

        /// <summary>
        /// Removes all PathStatus and Workspace rows and the Ignore rows tied to a workspace, each
        /// as its own statement outside any transaction. Ignore rows whose WorkspaceID is NULL
        /// survive, as do all ShellSetting rows. Only the database changes: the in-memory
        /// collections and pending lists are left untouched, so they still hold items whose rows
        /// were deleted here.
        /// </summary>
        void CleanUpDB()
        {
            using (var conn = new SQLiteConnection { ConnectionString = ConnectionString })
            {
                conn.Open();

                using (var command = new SQLiteCommand(conn))
                {
                    // Rows that name a workspace are deleted before the Workspace rows themselves.
                    command.CommandText = "DELETE FROM PathStatus;";
                    command.ExecuteNonQuery();
                }

                using (var command = new SQLiteCommand(conn))
                {
                    command.CommandText = "DELETE FROM Ignore WHERE WorkspaceID IS NOT NULL;";
                    command.ExecuteNonQuery();
                }

                using (var command = new SQLiteCommand(conn))
                {
                    command.CommandText = "DELETE FROM Workspace;";
                    command.ExecuteNonQuery();
                }

                conn.Close();
            }
        }

        /// <summary>
        /// The constructor attaches handlers to these collection instances. A collection assigned
        /// later through a setter has no handlers, so its changes are not recorded for SaveChanges.
        /// </summary>
        public ObservableCollectionEx<Workspace> Workspaces { get; set; }
        public ObservableCollectionEx<PathStatus> PathStatuses { get; set; }
        public ObservableCollectionEx<Ignore> Ignores { get; set; }
        public ObservableCollectionEx<ShellSetting> ShellSettings { get; set; }

        #region Private Methods
        /// <summary>
        /// Builds the lists and collections, loads the tables, and attaches handlers only after
        /// that. Because of this order, loaded rows are not recorded as additions and the first
        /// save does not insert them again.
        /// </summary>
        private ShellDataContextOSX()
        {
            _workspacesRemoved = new List<Workspace>();
            _workspacesUpdated = new List<Workspace>();
            _workspacesAdded = new List<Workspace>();
            Workspaces = new ObservableCollectionEx<Workspace>();

            _pathStatusesRemoved = new List<PathStatus>();
            _pathStatusesUpdated = new List<PathStatus>();
            _pathStatusesAdded = new List<PathStatus>();
            PathStatuses = new ObservableCollectionEx<PathStatus>();

            _ignoresRemoved = new List<Ignore>();
            _ignoresUpdated = new List<Ignore>();
            _ignoresAdded = new List<Ignore>();
            _ignoresStored = new ConditionalWeakTable<Ignore, Ignore>();
            Ignores = new ObservableCollectionEx<Ignore>();

            _shellSettingsRemoved = new List<ShellSetting>();
            _shellSettingsUpdated = new List<ShellSetting>();
            _shellSettingsAdded = new List<ShellSetting>();
            ShellSettings = new ObservableCollectionEx<ShellSetting>();

            // InitData needs the collections above to exist, because it clears and fills them.
            InitData();

            Workspaces.CollectionChanged += Workspaces_CollectionChanged;
            Workspaces.ItemPropertyChanged += Workspaces_ItemPropertyChanged;
            PathStatuses.CollectionChanged += PathStatuses_CollectionChanged;
            PathStatuses.ItemPropertyChanged += PathStatuses_ItemPropertyChanged;
            Ignores.CollectionChanged += Ignores_CollectionChanged;
            Ignores.ItemPropertyChanged += Ignores_ItemPropertyChanged;
            ShellSettings.CollectionChanged += ShellSettings_CollectionChanged;
            ShellSettings.ItemPropertyChanged += ShellSettings_ItemPropertyChanged;
        }

        /// <summary>
        /// Each raise of ItemPropertyChanged appends the sender again; a sender that is not a
        /// ShellSetting is skipped. Three raises before one save give three UPDATE statements
        /// carrying the same final values.
        /// </summary>
        private void ShellSettings_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as ShellSetting;
            if (item != null)
            {
                _shellSettingsUpdated.Add(item);
            }
        }

        /// <summary>
        /// Add goes to the added list and Remove to the removed list. Replace goes to both: new
        /// items as added, old items as removed. Reset records removals only when the event carries
        /// OldItems, and Move records nothing. An item added and then removed before one save is
        /// both inserted and deleted in that save.
        /// </summary>
        private void ShellSettings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null) _shellSettingsAdded.AddRange(e.NewItems.Cast<ShellSetting>().ToList());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null) _shellSettingsRemoved.AddRange(e.OldItems.Cast<ShellSetting>());
                    break;
                case NotifyCollectionChangedAction.Replace:
                    if (e.NewItems != null) _shellSettingsAdded.AddRange(e.NewItems.Cast<ShellSetting>());
                    if (e.OldItems != null) _shellSettingsRemoved.AddRange(e.OldItems.Cast<ShellSetting>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    if (e.OldItems != null) _shellSettingsRemoved.AddRange(e.OldItems.Cast<ShellSetting>());
                    break;
            }
        }

        /// <summary>
        /// Repeated entries produce repeated UPDATEs with the same snapshot. The first one rewrites
        /// the row; the later ones match no row unless the values did not change, so the final row
        /// is the same either way.
        /// </summary>
        private void Ignores_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as Ignore;
            if (item != null)
            {
                _ignoresUpdated.Add(item);
            }
        }

        /// <summary>
        /// Same mapping as for shell settings. An ignore recorded here as added gets its snapshot
        /// only after the save that inserts it commits.
        /// </summary>
        private void Ignores_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null) _ignoresAdded.AddRange(e.NewItems.Cast<Ignore>().ToList());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null) _ignoresRemoved.AddRange(e.OldItems.Cast<Ignore>());
                    break;
                case NotifyCollectionChangedAction.Replace:
                    if (e.NewItems != null) _ignoresAdded.AddRange(e.NewItems.Cast<Ignore>());
                    if (e.OldItems != null) _ignoresRemoved.AddRange(e.OldItems.Cast<Ignore>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    if (e.OldItems != null) _ignoresRemoved.AddRange(e.OldItems.Cast<Ignore>());
                    break;
            }
        }

        /// <summary>
        /// Appends the sender on each raise, so one PathStatus can be updated several times in a
        /// single save.
        /// </summary>
        private void PathStatuses_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as PathStatus;
            if (item != null)
            {
                _pathStatusesUpdated.Add(item);
            }
        }

        /// <summary>
        /// Same mapping as for shell settings, applied to path statuses.
        /// </summary>
        private void PathStatuses_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null) _pathStatusesAdded.AddRange(e.NewItems.Cast<PathStatus>().ToList());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null) _pathStatusesRemoved.AddRange(e.OldItems.Cast<PathStatus>());
                    break;
                case NotifyCollectionChangedAction.Replace:
                    if (e.NewItems != null) _pathStatusesAdded.AddRange(e.NewItems.Cast<PathStatus>());
                    if (e.OldItems != null) _pathStatusesRemoved.AddRange(e.OldItems.Cast<PathStatus>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    if (e.OldItems != null) _pathStatusesRemoved.AddRange(e.OldItems.Cast<PathStatus>());
                    break;
            }
        }

        /// <summary>
        /// Appends the sender on each raise; the matching UPDATE finds the row by the workspace's
        /// Name at save time.
        /// </summary>
        private void Workspaces_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as Workspace;
            if (item != null)
            {
                _workspacesUpdated.Add(item);
            }
        }

        /// <summary>
        /// Same mapping as for shell settings, applied to workspaces.
        /// </summary>
        private void Workspaces_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null) _workspacesAdded.AddRange(e.NewItems.Cast<Workspace>().ToList());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null) _workspacesRemoved.AddRange(e.OldItems.Cast<Workspace>());
                    break;
                case NotifyCollectionChangedAction.Replace:
                    if (e.NewItems != null) _workspacesAdded.AddRange(e.NewItems.Cast<Workspace>());
                    if (e.OldItems != null) _workspacesRemoved.AddRange(e.OldItems.Cast<Workspace>());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    if (e.OldItems != null) _workspacesRemoved.AddRange(e.OldItems.Cast<Workspace>());
                    break;
            }
        }

        //DataTable to List
        private List<Workspace> ToWorkspaces(DataTable table)
        {
            // The unboxing to long expects WorkspaceStatus values in the form System.Data.SQLite
            // gives for INTEGER columns. Another stored type throws InvalidCastException and
            // aborts InitData. IsFreshImport goes through Convert.ToBoolean, so a stored 0 reads
            // false and 1 reads true. The string casts give null for NULL columns.
            var result = new List<Workspace>();
            foreach (DataRow row in table.Rows)
            {
                var workspace = new Workspace
                {
                    Name = row["Name"] as string,
                    MountPoint = row["MountPoint"] as string,
                    WorkspaceStatus = (Status)(int)(long)row["WorkspaceStatus"],
                    IsFreshImport = Convert.ToBoolean(row["IsFreshImport"])
                };
                result.Add(workspace);
            }
            return result;
        }

        /// <summary>
        /// Name is not in the SET list; it is only used to find the row, so the workspace's current
        /// Name must equal the stored one. The enum is written as its int value and the bool as 1
        /// or 0, the forms ToWorkspaces reads back.
        /// </summary>
        private SQLiteCommand WorkspaceToUpdateStatement(Workspace workspace, SQLiteConnection connection)
        {
            var command = new SQLiteCommand(connection) { CommandText = "UPDATE Workspace SET MountPoint = @MountPoint, WorkspaceStatus = @WorkspaceStatus, IsFreshImport = @IsFreshImport WHERE Name = @Name" };
            command.Parameters.Add(new SQLiteParameter("@Name", workspace.Name));
            command.Parameters.Add(new SQLiteParameter("@MountPoint", workspace.MountPoint));
            command.Parameters.Add(new SQLiteParameter("@WorkspaceStatus", (int)workspace.WorkspaceStatus));
            command.Parameters.Add(new SQLiteParameter("@IsFreshImport", workspace.IsFreshImport ? 1 : 0));
            return command;
        }

        /// <summary>
        /// Removes the row whose Name equals the workspace's current Name.
        /// </summary>
        private SQLiteCommand WorkspaceToDeleteStatement(Workspace workspace, SQLiteConnection connection)
        {
            var command = new SQLiteCommand(connection);
            command.CommandText = "DELETE FROM Workspace WHERE Name = @Name";
            command.Parameters.Add(new SQLiteParameter("@Name", workspace.Name));
            return command;
        }

        /// <summary>
        /// Parameters bind by name, so their order in the collection does not need to match the
        /// column list.
        /// </summary>
        private SQLiteCommand WorkspaceToInsertStatement(Workspace workspace, SQLiteConnection connection)
        {
            var command = new SQLiteCommand(connection) { CommandText = "INSERT INTO Workspace (MountPoint, Name, WorkspaceStatus, IsFreshImport) VALUES (@MountPoint, @Name, @WorkspaceStatus, @IsFreshImport)" };
            command.Parameters.Add(new SQLiteParameter("@Name", workspace.Name));
            command.Parameters.Add(new SQLiteParameter("@MountPoint", workspace.MountPoint));
            command.Parameters.Add(new SQLiteParameter("@WorkspaceStatus", (int)workspace.WorkspaceStatus));
            command.Parameters.Add(new SQLiteParameter("@IsFreshImport", workspace.IsFreshImport ? 1 : 0));
            return command;
        }

        /// <summary>
        /// SyncPathStatus is unboxed from long to int to Status, as in ToWorkspaces, with the same
        /// InvalidCastException on other stored types.
        /// </summary>
        private List<PathStatus> toPathStatuses(DataTable table)
        {
            var result = new List<PathStatus>();
            foreach (DataRow row in table.Rows)
            {
                var pathStatus = new PathStatus
                {
                    WorkspaceID = row["WorkspaceID"] as string,
                    SyncPath = row["SyncPath"] as string,
                    SyncPathStatus = (Status)(int)(long)row["SyncPathStatus"],
                };
                result.Add(pathStatus);
            }
            return result;
        }

        /// <summary>
        /// Both columns are read as strings; a NULL column gives null.
        /// </summary>
        private List<ShellSetting> toShellSettings(DataTable table)
        {
            var result = new List<ShellSetting>();
            foreach (DataRow row in table.Rows)
            {
                var pathStatus = new ShellSetting
                {
                    Name = row["Name"] as string,
                    Value = row["Value"] as string
                };
                result.Add(pathStatus);
            }
            return result;
        }

        /// <summary>
        /// Only SyncPathStatus is written. The pair of SyncPath and WorkspaceID selects the row.
        /// </summary>
        private SQLiteCommand PathStatusToUpdateStatement(PathStatus pathStatus, SQLiteConnection connection)
        {
            var command = new SQLiteCommand(connection) { CommandText = "UPDATE PathStatus SET SyncPathStatus = @SyncPathStatus WHERE SyncPath = @SyncPath AND WorkspaceID = @WorkspaceID" };
            command.Parameters.Add(new SQLiteParameter("@SyncPath", pathStatus.SyncPath));
            command.Parameters.Add(new SQLiteParameter("@SyncPathStatus", pathStatus.SyncPathStatus));
            command.Parameters.Add(new SQLiteParameter("@WorkspaceID", pathStatus.WorkspaceID));
            return command;
        }

        /// <summary>
        /// Removes the row matching both SyncPath and WorkspaceID.
        /// </summary>
        private SQLiteCommand PathStatusToDeleteStatement(PathStatus pathStatus, SQLiteConnection connection)
        {
            var command = new SQLiteCommand(connection);
            command.CommandText = "DELETE FROM PathStatus WHERE SyncPath = @SyncPath AND WorkspaceID = @WorkspaceID";
            command.Parameters.Add(new SQLiteParameter("@SyncPath", pathStatus.SyncPath));
            command.Parameters.Add(new SQLiteParameter("@WorkspaceID", pathStatus.WorkspaceID));
            return command;
        }

        /// <summary>
        /// OR REPLACE turns a uniqueness conflict defined by the table schema into a replacement of
        /// the existing row instead of an error that would abort the whole save.
        /// </summary>
        private SQLiteCommand PathStatusToInsertStatement(PathStatus pathStatus, SQLiteConnection connection)
        {
            var command = new SQLiteCommand(connection) { CommandText = "INSERT OR REPLACE INTO PathStatus (SyncPath, SyncPathStatus, WorkspaceID) VALUES (@SyncPath, @SyncPathStatus, @WorkspaceID)" };
            command.Parameters.Add(new SQLiteParameter("@SyncPath", pathStatus.SyncPath));
            command.Parameters.Add(new SQLiteParameter("@SyncPathStatus", pathStatus.SyncPathStatus));
            command.Parameters.Add(new SQLiteParameter("@WorkspaceID", pathStatus.WorkspaceID));
            return command;
        }

        /// <summary>
        /// Registers a snapshot of each loaded ignore, keyed by that new instance, so a later edit
        /// can still find its row by the pattern and workspace it was loaded with.
        /// ConditionalWeakTable.Add throws for a key already present; each instance here is new, so
        /// that cannot occur.
        /// </summary>
        private List<Ignore> toIgnores(DataTable table)
        {
            var result = new List<Ignore>();
            foreach (DataRow row in table.Rows)
            {
                var ignore = new Ignore
                {
                    Pattern = row["Pattern"] as string,
                    WorkspaceID = row["WorkspaceID"] as string
                };
                _ignoresStored.Add(ignore, new Ignore(ignore.WorkspaceID, ignore.Pattern));
                result.Add(ignore);
            }
            return result;
        }

        /// <summary>
        /// IS treats NULL as equal to NULL in SQLite, so an ignore with no workspace still matches
        /// its row, which = would not. Example: a loaded row with Pattern '*.tmp' and WorkspaceID
        /// 'A' edited to '*.bak' gives SET Pattern = '*.bak' WHERE Pattern = '*.tmp' AND
        /// WorkspaceID IS 'A'. Afterwards SaveChanges moves the snapshot to '*.bak'.
        /// </summary>
        private SQLiteCommand IgnoreToUpdateStatement(Ignore ignore, SQLiteConnection connection)
        {
            // An ignore not yet stored was inserted with its current values in this save.
            Ignore stored;
            if (!_ignoresStored.TryGetValue(ignore, out stored)) stored = ignore;
            var command = new SQLiteCommand(connection) { CommandText = "UPDATE Ignore SET Pattern = @Pattern, WorkspaceID = @WorkspaceID WHERE Pattern = @StoredPattern AND WorkspaceID IS @StoredWorkspaceID" };
            command.Parameters.Add(new SQLiteParameter("@Pattern", ignore.Pattern));
            command.Parameters.Add(new SQLiteParameter("@WorkspaceID", ignore.WorkspaceID));
            command.Parameters.Add(new SQLiteParameter("@StoredPattern", stored.Pattern));
            command.Parameters.Add(new SQLiteParameter("@StoredWorkspaceID", stored.WorkspaceID));
            return command;
        }

        /// <summary>
        /// Matches on the ignore's current values, using IS so a NULL WorkspaceID matches NULL.
        /// </summary>
        private SQLiteCommand IgnoreToDeleteStatement(Ignore ignore, SQLiteConnection connection)
        {
            var command = new SQLiteCommand(connection);
            command.CommandText = "DELETE FROM Ignore WHERE Pattern = @Pattern AND WorkspaceID IS @WorkspaceID";
            command.Parameters.Add(new SQLiteParameter("@Pattern", ignore.Pattern));
            command.Parameters.Add(new SQLiteParameter("@WorkspaceID", ignore.WorkspaceID));
            return command;
        }

        /// <summary>
        /// After this insert commits, SaveChanges registers the ignore's snapshot, so later updates
        /// can find this row.
        /// </summary>
        private SQLiteCommand IgnoreToInsertStatement(Ignore ignore, SQLiteConnection connection)
        {
            var command = new SQLiteCommand(connection) { CommandText = "INSERT INTO Ignore (Pattern, WorkspaceID) VALUES (@Pattern, @WorkspaceID)" };
            command.Parameters.Add(new SQLiteParameter("@Pattern", ignore.Pattern));
            command.Parameters.Add(new SQLiteParameter("@WorkspaceID", ignore.WorkspaceID));
            return command;
        }

        /// <summary>
        /// Name and Value are written as given, including null.
        /// </summary>
        private SQLiteCommand ShellSettingToInsertStatement(ShellSetting setting, SQLiteConnection connection)
        {
            var command = new SQLiteCommand(connection) { CommandText = "INSERT INTO ShellSetting (Name, Value) VALUES (@Name, @Value)" };
            command.Parameters.Add(new SQLiteParameter("@Name", setting.Name));
            command.Parameters.Add(new SQLiteParameter("@Value", setting.Value));
            return command;
        }

        /// <summary>
        /// Only Value is written; Name selects the row.
        /// </summary>
        private SQLiteCommand ShellSettingToUpdateStatement(ShellSetting setting, SQLiteConnection connection)
        {
            var command = new SQLiteCommand(connection) { CommandText = "UPDATE ShellSetting SET Value = @Value WHERE Name = @Name" };
            command.Parameters.Add(new SQLiteParameter("@Name", setting.Name));
            command.Parameters.Add(new SQLiteParameter("@Value", setting.Value));
            return command;
        }

        /// <summary>
        /// Removes the row whose Name equals the setting's current Name.
        /// </summary>
        private SQLiteCommand ShellSettingToDeleteStatement(ShellSetting setting, SQLiteConnection connection)
        {
            var command = new SQLiteCommand(connection);
            command.CommandText = "DELETE FROM ShellSetting WHERE Name = @Name";
            command.Parameters.Add(new SQLiteParameter("@Name", setting.Name));
            return command;
        }

        /// <summary>
        /// In this class it is called only from the constructor, before handlers are attached, so
        /// these Clear and Add calls record nothing. The finally block empties the pending lists
        /// anyway, on success or failure. Tables load in the order Workspace, Ignore, PathStatus,
        /// ShellSetting.
        /// </summary>
        private void InitData()
        {
            Workspaces.Clear();
            PathStatuses.Clear();
            Ignores.Clear();
            ShellSettings.Clear();

            try
            {
                using (var conn = new SQLiteConnection { ConnectionString = ConnectionString })
                {
                    conn.Open();
                    try
                    {
                        using (var command = new SQLiteCommand(conn))
                        {
                            command.CommandText = "SELECT * FROM Workspace";
                            using (var table = new DataTable())
                            {
                                using (var reader = command.ExecuteReader())
                                {
                                    // Load reads the whole result set into the table, so the
                                    // reader has finished before the next command runs on the same
                                    // connection.
                                    table.Load(reader);
                                    reader.Close();
                                }
                                ToWorkspaces(table).ForEach(Workspaces.Add);
                            }
                        }

                        using (var command = new SQLiteCommand(conn))
                        {
                            command.CommandText = "SELECT * FROM Ignore";
                            using (var table = new DataTable())
                            {
                                using (var reader = command.ExecuteReader())
                                {
                                    table.Load(reader);
                                    reader.Close();
                                }
                                toIgnores(table).ForEach(Ignores.Add);
                            }
                        }

                        using (var command = new SQLiteCommand(conn))
                        {
                            command.CommandText = "SELECT * FROM PathStatus";
                            using (var table = new DataTable())
                            {
                                using (var reader = command.ExecuteReader())
                                {
                                    table.Load(reader);
                                    reader.Close();
                                }
                                toPathStatuses(table).ForEach(PathStatuses.Add);
                            }
                        }

                        using (var command = new SQLiteCommand(conn))
                        {
                            command.CommandText = "SELECT * FROM ShellSetting";
                            using (var table = new DataTable())
                            {
                                using (var reader = command.ExecuteReader())
                                {
                                    table.Load(reader);
                                    reader.Close();
                                }
                                toShellSettings(table).ForEach(ShellSettings.Add);
                            }
                        }
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
            catch (SQLiteException e)
            {
                // Logs only the SQLite error code before rethrowing. Any other exception passes
                // through the next catch unchanged.
                Log.Error(string.Format("SQLITE error: {0}", e.ErrorCode));
                throw e;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                ClearCache();
            }
        }

        /// <summary>
        /// Rebuilt on every read from _dbLocation, so each connection opens the path Init last set.
        /// Journal mode is set to off, so SQLite keeps no rollback journal for these connections.
        /// </summary>
        static string ConnectionString
        {
            get
            {
                var builder = new SQLiteConnectionStringBuilder
                {
                    JournalMode = SQLiteJournalModeEnum.Off,
                    DataSource = _dbLocation
                };
                return builder.ConnectionString;
            }
        }

        /// <summary>
        /// Writes all pending changes in one Serializable transaction over a fresh connection.
        /// Tables go in the order Workspace, PathStatus, Ignore, ShellSetting, and within each
        /// table inserts run first, then updates, then deletes. Failures are logged and written to
        /// the console, not thrown. Once the connection object exists, the pending lists end empty
        /// whether or not the commit happened.
        /// </summary>
        public void SaveChanges()
        {
            lock (LOCK)
            {
                try
                {
                    using (var conn = new SQLiteConnection {ConnectionString = ConnectionString})
                    {
                        try
                        {
                            conn.Open();
                            using (var dbContextTransaction = conn.BeginTransaction(IsolationLevel.Serializable))
                            {
                                // A throw in any loop skips the commit; the catch below then
                                // drops the pending lists, so a change that cannot be written
                                // does not fail every later save.
                                foreach (var item in _workspacesAdded)
                                {
                                    using (var command = WorkspaceToInsertStatement(item, conn))
                                    {
                                        command.ExecuteNonQuery();
                                    }
                                }

                                // An item that is both added and updated is inserted first, so its
                                // update finds the row just written.
                                foreach (var item in _workspacesUpdated)
                                {
                                    using (var command = WorkspaceToUpdateStatement(item, conn))
                                    {
                                        command.ExecuteNonQuery();
                                    }
                                }

                                // Deletes run after inserts, so an item added and removed before
                                // one save leaves no row.
                                foreach (var item in _workspacesRemoved)
                                {
                                    using (var command = WorkspaceToDeleteStatement(item, conn))
                                    {
                                        command.ExecuteNonQuery();
                                    }
                                }

                                // Path status inserts run after all workspace statements, so they
                                // see the workspaces written in this save.
                                foreach (var item in _pathStatusesAdded)
                                {
                                    using (var command = PathStatusToInsertStatement(item, conn))
                                    {
                                        command.ExecuteNonQuery();
                                    }
                                }

                                foreach (var item in _pathStatusesUpdated)
                                {
                                    using (var command = PathStatusToUpdateStatement(item, conn))
                                    {
                                        command.ExecuteNonQuery();
                                    }
                                }

                                foreach (var item in _pathStatusesRemoved)
                                {
                                    using (var command = PathStatusToDeleteStatement(item, conn))
                                    {
                                        command.ExecuteNonQuery();
                                    }
                                }

                                // Ignore statements run after the workspace and path status
                                // statements in the same transaction.
                                foreach (var item in _ignoresAdded)
                                {
                                    using (var command = IgnoreToInsertStatement(item, conn))
                                    {
                                        command.ExecuteNonQuery();
                                    }
                                }

                                foreach (var item in _ignoresUpdated)
                                {
                                    using (var command = IgnoreToUpdateStatement(item, conn))
                                    {
                                        command.ExecuteNonQuery();
                                    }
                                }

                                foreach (var item in _ignoresRemoved)
                                {
                                    using (var command = IgnoreToDeleteStatement(item, conn))
                                    {
                                        command.ExecuteNonQuery();
                                    }
                                }

                                // This inner block rethrows unchanged, so a ShellSetting failure
                                // takes the same path as the others.
                                try
                                {
                                    foreach (var item in _shellSettingsAdded)
                                    {
                                        using (var command = ShellSettingToInsertStatement(item, conn))
                                        {
                                            command.ExecuteNonQuery();
                                        }
                                    }

                                    foreach (var item in _shellSettingsUpdated)
                                    {
                                        using (var command = ShellSettingToUpdateStatement(item, conn))
                                        {
                                            command.ExecuteNonQuery();
                                        }
                                    }

                                    foreach (var item in _shellSettingsRemoved)
                                    {
                                        using (var command = ShellSettingToDeleteStatement(item, conn))
                                        {
                                            command.ExecuteNonQuery();
                                        }
                                    }
                                }
                                catch
                                {
                                    throw;
                                }
                                // Reached only when every statement above succeeded.
                                dbContextTransaction.Commit();
                            }
                            // The committed rows now hold these ignores' current values.
                            foreach (var item in _ignoresAdded.Concat(_ignoresUpdated))
                            {
                                // The snapshot is removed before it is added again, because
                                // ConditionalWeakTable.Add throws when the key is already present.
                                // An item in both lists is refreshed twice with the same values.
                                _ignoresStored.Remove(item);
                                _ignoresStored.Add(item, new Ignore(item.WorkspaceID, item.Pattern));
                            }
                            // Pending lists are emptied after the commit, so edits made after
                            // this point are recorded for the next save.
                            ClearCache();
                        }
                        catch
                        {
                            // Drops the pending changes even though nothing was committed, then
                            // rethrows to the outer catch.
                            ClearCache();
                            throw;
                        }
                        finally
                        {
                            conn.Close();
                        }
                    }
                    // Raised after the connection is closed but still inside the lock. A handler
                    // that calls SaveChanges on the same thread re-enters the lock, since Monitor
                    // locks are reentrant, and saves whatever was recorded since.
                    var handler = ChangesSaved;
                    handler?.Invoke(this, new EventArgs());
                }
                catch (Exception x)
                {
                    // The failure stops here. Callers learn of it only from the log, the console,
                    // and ChangesSaved not firing. An exception thrown by a ChangesSaved handler
                    // also lands here and is reported as a failed save.
                    Log.Error(string.Format("Could not save to shell. {0}", x));
                    Console.WriteLine(string.Format("Could not save to shell. {0}", x));
                }
            }
        }

        /// <summary>
        /// Empties all twelve pending lists but not _ignoresStored, whose snapshots must outlive a
        /// save to locate rows for later updates.
        /// </summary>
        void ClearCache()
        {
            _workspacesAdded.Clear();
            _workspacesUpdated.Clear();
            _workspacesRemoved.Clear();
            _pathStatusesAdded.Clear();
            _pathStatusesUpdated.Clear();
            _pathStatusesRemoved.Clear();
            _ignoresAdded.Clear();
            _ignoresUpdated.Clear();
            _ignoresRemoved.Clear();
            _shellSettingsAdded.Clear();
            _shellSettingsRemoved.Clear();
            _shellSettingsUpdated.Clear();
        }
        #endregion
    }
}
