/*
 * Brings an existing SQLite archive up to the schema the running client expects, then records the
 * client version in the archive's Settings table. The public Upgrade entry point reads the stored
 * version and runs, in ascending order, every migration step whose threshold version is above it,
 * all on one connection inside one transaction. Only if every step commits is the new version
 * written back, in a separate transaction. Column additions ignore the duplicate-column error and
 * table creations use IF NOT EXISTS, so those steps can run again on a partly migrated archive. A
 * failed migration is logged and leaves the stored version untouched, so the next call retries
 * from the same starting version. The log-file relocation step works on the file system, outside
 * the database transaction.
 */
using IO.Path;
using Logging;
using BelnoZo.Business;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace BelnoZo.Upgrade
{
    /// <summary>
    /// All members are static and no instance state is kept.
    /// </summary>
    [Serializable]
	public class UpgradeWorkspace : MarshalByRefObject
	{
        /// <summary>
        /// Shared logger, used only by the private Upgrade overload to report a failed migration.
        /// </summary>
        private static ILog Log = LogManager.GetClassLogger(typeof(Upgrade));
        /// <summary>
        /// Result of reading the archive's version row. Id is the Settings row key, or "-1" when no
        /// row named Version exists; in that case Version falls back to the client version.
        /// </summary>
        private struct ArchiveVersion
        {
            public string Id;
            public Version Version;
        }
        /// <summary>
        /// In-memory rewrite of one Event row for the Parent migration: the mapped event type, the
        /// parent computed from the path, and whether the row must be written back to event_temp.
        /// </summary>
        private struct NewEvent
        {
            public string Id;
            public string EventType;
            public string Parent;
            public bool Changed;
        }

        /// <summary>
        /// Runs the migrations only when the archive file exists and is older than the client or
        /// has no version row. It stamps the client version only after Upgrade reports success, and
        /// a missing database file means no work. Exceptions from reading the version, such as an
        /// unparsable Value or a missing Settings table, propagate to the caller, while migration
        /// failures are caught and only prevent the stamp.
        /// </summary>
        public static void Upgrade(BelnoZo.Business.Workspace workspace, string pDbLocation)
        {
            ArchiveVersion archiveVersion;
            if (IsUpgradeNeeded(pDbLocation, out archiveVersion))
            {
                if (Upgrade(workspace, pDbLocation, archiveVersion.Version))
                {
                    UpdateArchiveVersion(pDbLocation);
                }
            }
        }

        /// <summary>
        /// Returns true when the file exists and either has no Version row in Settings or stores a
        /// version lower than Settings.ClientVersion. The out value is the Id "-1" default when the
        /// file is missing, and otherwise whatever GetArchiveVersion read.
        /// </summary>
        private static bool IsUpgradeNeeded(string pDbLocation, out ArchiveVersion archiveVersion)
        {
            Version clientVersion = Settings.ClientVersion;
            archiveVersion = new ArchiveVersion
            {
                Id = "-1",
                Version = clientVersion,
            };

            if (File.Exists(pDbLocation))
            {
                using (var connection = new SQLiteConnection(string.Format("Data Source={0}", pDbLocation)))
                {
                    connection.Open();
                    // This transaction is only read under and is never committed, so disposing it
                    // leaves the file unchanged.
                    using (var trans = connection.BeginTransaction())
                    {
                        archiveVersion = GetArchiveVersion(trans.Connection);

                        // When no Version row exists, archiveVersion.Version equals the client
                        // version. The later Upgrade call therefore skips every step whose
                        // threshold is at or below the client version and runs only those above
                        // it. The Id "-1" case still forces the version row to be written
                        // afterwards.
                        if (archiveVersion.Id == "-1" || archiveVersion.Version < clientVersion)
                        {
                            // Arhiva trebuie modificata --  s-a lansat upgrade-ul la client
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes Settings.ClientVersion as the archive version in its own transaction. It inserts
        /// a new Settings row when none exists and otherwise updates the existing row by its Id.
        /// Re-reading the row here makes the insert-or-update choice depend on the file's current
        /// contents.
        /// </summary>
        private static void UpdateArchiveVersion(string pDbLocation)
        {
            Version clientVersion = Settings.ClientVersion;

            using (var connection = new SQLiteConnection(string.Format("Data Source={0}", pDbLocation)))
            {
                connection.Open();
                using (var trans = connection.BeginTransaction())
                {
                    try
                    {
                        ArchiveVersion archiveVersion = GetArchiveVersion(trans.Connection);

                        // "-1" is the sentinel GetArchiveVersion returns for a missing Version
                        // row; a fresh GUID string becomes the new row's ID.
                        if (archiveVersion.Id == "-1")
                        {
                            using (var createNode = new SQLiteCommand("INSERT INTO Settings (ID, Name , Value) VALUES (@Id, 'Version' , @Value)", connection))
                            {
                                createNode.Parameters.Add(new SQLiteParameter("@Id", Guid.NewGuid().ToString()));
                                createNode.Parameters.Add(new SQLiteParameter("@Value", clientVersion.ToString()));

                                createNode.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            using (var selectCmd = new SQLiteCommand("UPDATE Settings SET Value= @Value WHERE ID = @Id ", connection))
                            {
                                selectCmd.Parameters.Add(new SQLiteParameter("@Id", archiveVersion.Id));
                                selectCmd.Parameters.Add(new SQLiteParameter("@Value", clientVersion.ToString()));
                                selectCmd.ExecuteNonQuery();
                            }
                        }

                        // The insert or the update commits. Any exception rolls back and is
                        // rethrown to the public Upgrade caller, since no catch surrounds this
                        // call there.
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        trans.Rollback();
                        throw;
                    }
                }
            }
        }

		/// <summary>
		/// Runs the migration steps in ascending version order on a single connection and
		/// transaction. Each step is gated by comparing the stored dbVersion with its threshold
		/// using System.Version ordering. Any exception rolls back every database step, is logged,
		/// and becomes a false return, so the caller does not stamp the new version.
		/// </summary>
		private static bool Upgrade(BelnoZo.Business.Workspace workspace, string pDbLocation, Version dbVersion)
        {
			bool succeeded = true;
            try
            {
                using (var connection = new SQLiteConnection(string.Format("Data Source={0}", pDbLocation)))
                {
                    connection.Open();
                    // SQLite keeps one transaction per connection, so statements the step methods
                    // run on this connection fall inside it even though the transaction is not
                    // passed to their commands.
                    using (var trans = connection.BeginTransaction())
				    {
					    try
					    {
                            // 5.6
                            if (dbVersion < new Version("5.6.0.0"))
                            {
                                // Order matters: later steps alter the Event table this step
                                // rebuilds. The rebuilt table already has RecursiveMode and
                                // Revert, so the later ALTER statements for those columns hit the
                                // duplicate-column error and ignore it.
                                UpgradeAddParentToEvent(connection, trans);
                            }

                            // 9.0.12
                            if (dbVersion < new Version("9.0.12.0"))
                            {
                                UpgradeRemoveDuplicatesAndAddUniqueConstraint(connection, trans);
                            }

                            // 9.4.2
                            if (dbVersion < new Version("9.4.2.0"))
                            {
                                UpgradeIndexInfo(connection, trans);
                            }

                            // 9.4.4
                            if (dbVersion < new Version("9.4.4.0"))
                            {
                                UpgradeAddPathKeyAndParentKeyColumns(connection, trans);
                            }

                            // 9.6.4
                            if (dbVersion < new Version("9.6.4.0"))
                            {
                                UpgradeAddRecursivePropertie(connection, trans);
                            }

                            // 9.6.14
                            if (dbVersion < new Version("9.6.14.0"))
                            {
                                UpgradeAddRevertPropertie(connection, trans);
                            }

                            // 9.8.0
                            if (dbVersion < new Version("9.8.0.0"))
                            {
                                // This step moves files, not rows, so a later rollback does not
                                // undo it.
                                UpgradeLogFiles(workspace);
                            }

                            // 9.8.4
                            if (dbVersion < new Version("9.8.4.0"))
                            {
                                UpgradeReplaceUniqueEventConstraint(connection, trans);
                            }

                            // 9.10.0
                            if (dbVersion < new Version("9.10.0.8"))
                            {
                                UpgradeCreateIgnoreEventTable(connection, trans);
                            }

                            // 9.10.8 Upgrade to cancel event processing
                            if (dbVersion < new Version("9.10.8.0"))
                            {
                                UpgradeToSupportCancelation(connection, trans);
                            }
                            else if (dbVersion < new Version("9.12.12.0"))
                            {
                                UpgradeToAddCreationTimeToFilesystemEventsToHandle(connection, trans);
                            }

                            trans.Commit();
                        }

					    catch
					    {
						    // Rolling back before the rethrow undoes every database step run so
						    // far; the outer catch then logs the error and reports failure.
						    trans.Rollback();
                            throw;
					    }
				    }
			    }
            }
            catch (Exception ex)
            {
                // The message is logged at error level and the stack trace at info level; the
                // exception is not rethrown.
                Log.Error("Upgrade archive failed.");
                Log.Error(ex.Message);
                Log.Info(ex.StackTrace);
                succeeded = false;
            }
			return succeeded;
		}

        /// <summary>
        /// Deletes duplicate rows and adds unique indexes, first on nodes.path and then on
        /// event(Path, SyncType). In each group of rows sharing the key, the row with the smallest
        /// id value is kept; with text ids, the lexically smallest survives. Removing duplicates
        /// first lets the unique index be built without a constraint failure.
        /// </summary>
        private static void UpgradeRemoveDuplicatesAndAddUniqueConstraint(SQLiteConnection connection, SQLiteTransaction trans)
        {
            // Remove duplictaes in the Nodes table
            using (var cmd = new SQLiteCommand(
                @"DELETE FROM nodes WHERE id NOT IN (SELECT MIN(id) FROM nodes GROUP BY path);",
                trans.Connection))
            {
                cmd.ExecuteNonQuery();
            }

            // Add unique constraint on the Path column in the Nodes table
            try
            {
                using (var cmd = new SQLiteCommand(
                    @"CREATE UNIQUE INDEX unique_path ON nodes(path);",
                    trans.Connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SQLiteException ex)
            {
                // The exception is swallowed when either its ResultCode or its ErrorCode is the
                // generic SQLite error, which is what creating an index whose name already exists
                // yields. Other codes, such as a constraint violation from leftover duplicates,
                // are rethrown.
                if(ex.ResultCode != SQLiteErrorCode.Error && ex.ErrorCode != (int)SQLiteErrorCode.Error)
                {
                    throw;
                }
            }

            // Remove duplicates in the Events table
            using (var cmd = new SQLiteCommand(
                @"DELETE FROM event WHERE id NOT IN (SELECT MIN(id) FROM event GROUP BY Path, SyncType);",
                trans.Connection))
            {
                // Same deduplication as for nodes, keyed on the pair: rows with the same Path but
                // different SyncType are all kept.
                cmd.ExecuteNonQuery();
            }
            try
            {
                // Add unique constraint on the Path and SyncType columns in the Events table
                using (var cmd = new SQLiteCommand(
                    @"CREATE UNIQUE INDEX unique_path_synctype ON event(Path, SyncType)",
                    trans.Connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SQLiteException ex)
            {
                // Same error filter as for the nodes index.
                if (ex.ResultCode != SQLiteErrorCode.Error && ex.ErrorCode != (int)SQLiteErrorCode.Error)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Rebuilds the Event table with a Parent column. It copies Event into event_temp, adds
        /// Parent there, rewrites event types and parents through AlterColums, drops and recreates
        /// Event with the full current schema, copies the listed columns back, and drops
        /// event_temp. Columns left out of the INSERT list, such as RecursiveMode and Revert, take
        /// their defaults in the new table. The first block swallows every exception, so the method
        /// goes on to the copy-back even if one of those steps fails.
        /// </summary>
        private static void UpgradeAddParentToEvent(SQLiteConnection connection, SQLiteTransaction trans)
        {
            try
            {
                // CREATE TABLE ... AS SELECT gives event_temp the data and column names of Event
                // but none of its keys or constraints.
                using (var cmd = new SQLiteCommand("CREATE TABLE event_temp AS SELECT * FROM Event",
                   trans.Connection))
                {
                    cmd.ExecuteNonQuery();
                }

                using (var command = new SQLiteCommand("ALTER TABLE event_temp ADD COLUMN Parent TEXT DEFAULT ''",
                    trans.Connection))
                {
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SQLiteException e)
                    {
                        // A Parent column that is already present is accepted, so the rebuild
                        // still proceeds.
                        if (!e.Message.Contains("duplicate column name: Parent"))
                        {
                            throw;
                        }
                    }
                    catch
                    {
                        throw;
                    }
                }

                // Must run after Parent exists on event_temp, because UpdateRows writes that
                // column. It reads from Event, which still exists at this point.
                AlterColums(trans.Connection);

                // Event is dropped only after event_temp holds the rewritten rows. The recreated
                // table carries UNIQUE(Path, SyncType, EventType), which the copied rows must
                // satisfy.
                using (var cmd = new SQLiteCommand("DROP TABLE Event",
                    trans.Connection))
                {
                    cmd.ExecuteNonQuery();
                }

                using (var cmd = new SQLiteCommand(GetNewTableCreationString(),
                    trans.Connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }

            catch
            {
            }

            try
            {
                // The copy-back runs on the same connection, so a failure here propagates and
                // rolls back the whole upgrade. Rows whose type was rewritten from Conflict or
                // FailedPath to DataUpdated collide with an existing DataUpdated row for the same
                // Path and SyncType under the new unique constraint.
                using (var cmd = new SQLiteCommand(
                    "INSERT INTO Event (ID, SyncType, SyncStatus, SyncDirection, HighPriority, EventType, NodeType, Path, Parent) SELECT ID, SyncType, SyncStatus, SyncDirection, HighPriority, EventType, NodeType, Path, Parent FROM event_temp",
                    connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                throw;
            }

            try
            {
                // Any error from dropping event_temp is ignored.
                using (var cmd = new SQLiteCommand("DROP TABLE event_temp",
                    trans.Connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds CreationTime to FileSystemEventsToHandle. The "duplicate column name: CreationTime"
        /// error is ignored, so an archive that already has the column passes through; any other
        /// error, including a missing table, is rethrown.
        /// </summary>
        private static void UpgradeToAddCreationTimeToFilesystemEventsToHandle(SQLiteConnection connection, SQLiteTransaction trans)
        {
            using (var command = new SQLiteCommand("ALTER TABLE FileSystemEventsToHandle ADD COLUMN CreationTime TIMESTAMP",
                trans.Connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    if (!e.Message.Contains("duplicate column name: CreationTime"))
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Creates the IndexInfo table when it does not exist; an existing table is left as it is.
        /// </summary>
        private static void UpgradeIndexInfo(SQLiteConnection connection, SQLiteTransaction trans)
        {
            using (var cmd = new SQLiteCommand(GetIndexInfoTable(),
                    trans.Connection))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds lowercase lookup keys: PathKey and ParentKey on Nodes, and PathKey on Event. It
        /// fills them from Path and Parent with LOWER and indexes the PathKey columns. Each table
        /// follows the order add column, fill, then index, because the UPDATE and the index need
        /// the column to exist. On a rerun, the ignored duplicate-column and already-exists errors
        /// mean the keys are only refilled.
        /// </summary>
        private static void UpgradeAddPathKeyAndParentKeyColumns(SQLiteConnection connection, SQLiteTransaction trans)
        {
            using (var command = new SQLiteCommand("ALTER TABLE Nodes ADD COLUMN PathKey TEXT",
                trans.Connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    if (!e.Message.Contains("duplicate column name"))
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }
            // SQLite's built-in LOWER folds only ASCII letters, so "Docs/Report.TXT" becomes
            // "docs/report.txt" while non-ASCII letters keep their case. Every existing row is
            // rewritten, not only new ones.
            using (var command = new SQLiteCommand("UPDATE nodes SET PathKey = LOWER(Path)",
                trans.Connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    if (!e.Message.Contains("duplicate column name"))
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }
            using (var command = new SQLiteCommand("ALTER TABLE Nodes ADD COLUMN ParentKey TEXT",
                trans.Connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    if (!e.Message.Contains("duplicate column name"))
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }
            // ParentKey is filled from the Parent column of Nodes.
            using (var command = new SQLiteCommand("UPDATE nodes SET ParentKey = LOWER(Parent)",
                trans.Connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    if (!e.Message.Contains("duplicate column name"))
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }

            // An index that already exists is accepted, so a rerun after a partial migration does
            // not fail here.
            using (var command = new SQLiteCommand("CREATE INDEX nodes_pathkey ON Nodes(PathKey);", 
                trans.Connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    if (!e.Message.Contains("already exists"))
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }

            // Event gets only a PathKey; no ParentKey column is added to it.
            using (var command = new SQLiteCommand("ALTER TABLE Event ADD COLUMN PathKey TEXT",
                trans.Connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    if (!e.Message.Contains("duplicate column name"))
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }

            using (var command = new SQLiteCommand("UPDATE Event SET PathKey = LOWER(Path)",
                trans.Connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    if (!e.Message.Contains("duplicate column name"))
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }

            using (var command = new SQLiteCommand("CREATE INDEX event_pathkey ON Event(PathKey);",
                trans.Connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    if (!e.Message.Contains("already exists"))
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Adds RecursiveMode to Event with default 'None' and then sets every row to 'None', so
        /// rows end with that value whether the column was just added or already existed.
        /// </summary>
        private static void UpgradeAddRecursivePropertie(SQLiteConnection connection, SQLiteTransaction trans)
        {
            using (var command = new SQLiteCommand("ALTER TABLE Event ADD COLUMN  RecursiveMode VARCHAR(50) DEFAULT 'None'",
                trans.Connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    if (!e.Message.Contains("duplicate column name"))
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }

            using (var command = new SQLiteCommand("UPDATE Event SET RecursiveMode = 'None'",
                trans.Connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    if (!e.Message.Contains("duplicate column name"))
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern for Revert: the column is added with default 'False', then every row is set
        /// to the text 'False'. The value is stored as text, not as a boolean.
        /// </summary>
        private static void UpgradeAddRevertPropertie(SQLiteConnection connection, SQLiteTransaction trans)
        {
            using (var command = new SQLiteCommand("ALTER TABLE Event ADD COLUMN  Revert VARCHAR(5) DEFAULT 'False'",
                trans.Connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    if (!e.Message.Contains("duplicate column name"))
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }

            using (var command = new SQLiteCommand("UPDATE Event SET Revert = 'False'",
                trans.Connection))
            {
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SQLiteException e)
                {
                    if (!e.Message.Contains("duplicate column name"))
                    {
                        throw;
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Moves every file directly in Settings.LogDir whose name contains the workspace name into
        /// an "old" folder under a per-workspace subfolder of LogDir. Subfolders are not searched.
        /// A workspace name contained in another workspace's name also matches that workspace's
        /// files; for example, "Home" matches "HomeOffice.log". The method is public and touches
        /// only the file system.
        /// </summary>
        public static void UpgradeLogFiles(BelnoZo.Business.Workspace workspace)
        {
            string logDir = string.Format("{0}{1}", Settings.LogDir, Path.DirectorySeparatorChar);
            // The separator is placed after LogDir and after the name; LogDir "C:\logs" and name
            // "Home" give "C:\logs\Home\".
            string workspaceLogDir = string.Format("{0}{1}{2}{1}", Settings.LogDir, Path.DirectorySeparatorChar, workspace.Name);

            DirectoryInfo logDirInfo = new DirectoryInfo(logDir);
            if (logDirInfo.Exists)
            {
                // The filter is a case-sensitive substring test on the file name only.
                List<FileInfo> logFiles = logDirInfo.GetFiles().Where(f => f.Name.Contains(workspace.Name)).ToList();
                if (logFiles.Count == 0)
                {
                    // Nothing to relocate
                    return;
                }

                // The folders are created only when there is at least one file to move.
                DirectoryInfo workspaceLogDirInfo = new DirectoryInfo(workspaceLogDir);
                if (!workspaceLogDirInfo.Exists)
                {
                    workspaceLogDirInfo.Create();
                }

                // backupDir is built from the full path of the workspace log folder followed by
                // "old"; each log file name is appended to it below.
                string backupDir = workspaceLogDirInfo.FullName.EnsurePathEndsWithDirectorySeparatorIfNotEmpty() + "old".EnsurePathEndsWithDirectorySeparatorIfNotEmpty();
                DirectoryInfo backupDirInfo = new DirectoryInfo(backupDir);
                if (!backupDirInfo.Exists)
                {
                    backupDirInfo.Create();
                }
                foreach (var logFile in logFiles)
                {
                    string newLogFilePath = backupDir + logFile.Name;
                    try
                    {
                        // MoveTo fails with an IOException when a file with the same name is
                        // already in the old folder.
                        logFile.MoveTo(newLogFilePath);
                    }
                    catch (IOException)
                    {
                        // On an IOException, such as a file still held open or a name already
                        // taken in the old folder, a copy is tried instead and the original stays
                        // in place. A failed copy and any other exception are ignored, so one file
                        // never stops the rest.
                        try
                        {
                            logFile.CopyTo(newLogFilePath);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the two-column unique index on Event with one over Path, SyncType and
        /// EventType, so rows that differ only in EventType may coexist. IF EXISTS and IF NOT
        /// EXISTS make both statements no-ops on a rerun, and the generic-error filter also
        /// applies.
        /// </summary>
        private static void UpgradeReplaceUniqueEventConstraint(SQLiteConnection connection, SQLiteTransaction trans)
        {
            try
            {
                using (var cmd = new SQLiteCommand(
                    @"DROP INDEX IF EXISTS unique_path_synctype;",
                    trans.Connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SQLiteException ex)
            {
                if (ex.ResultCode != SQLiteErrorCode.Error && ex.ErrorCode != (int)SQLiteErrorCode.Error)
                {
                    throw;
                }
            }

            try
            {
                // Add unique constraint on the Path and SyncType and EventType columns in the Events table
                using (var cmd = new SQLiteCommand(
                    @"CREATE UNIQUE INDEX IF NOT EXISTS unique_path_synctype_eventtype ON event(Path, SyncType, EventType);",
                    trans.Connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (SQLiteException ex)
            {
                if (ex.ResultCode != SQLiteErrorCode.Error && ex.ErrorCode != (int)SQLiteErrorCode.Error)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Drops IgnoreEvent, discarding its rows, and creates IgnoreEvents from
        /// GetIgnoreEventTable. Any failure of the drop, including a missing table, is ignored. A
        /// failure of the create is rethrown and rolls back the upgrade.
        /// </summary>
        private static void UpgradeCreateIgnoreEventTable(SQLiteConnection connection, SQLiteTransaction trans)
        {
            try
            {
                // Delete the table if exist, we don't want to keep the information, because we add the EventType column
                using (var cmd = new SQLiteCommand(
                    @"Drop table IgnoreEvent", trans.Connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch { }

            // Add Table 
            using (var cmd = new SQLiteCommand(GetIgnoreEventTable(), trans.Connection))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates the three tables FileSystemEventsToHandle, PathsToIndex and EventsToHandle, each
        /// only if missing; an error from any of them is rethrown.
        /// </summary>
        private static void UpgradeToSupportCancelation(SQLiteConnection connection, SQLiteTransaction trans)
        {
            using (var cmd = new SQLiteCommand(
                GetFileSystemEventsTable(),
                trans.Connection))
            {
                cmd.ExecuteNonQuery();
            }

            using (var cmd = new SQLiteCommand(
                GetPathsToIndexTable(),
                trans.Connection))
            {
                cmd.ExecuteNonQuery();
            }

            using (var cmd = new SQLiteCommand(
                GetEventsToHandleTable(),
                trans.Connection))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Two-phase rewrite of event_temp. UpdateValues first reads every Event row into memory,
        /// then UpdateRows writes the changed ones, so no reader is open on the connection while
        /// the updates run.
        /// </summary>
        private static void AlterColums(SQLiteConnection connection)
        {
            List<NewEvent> news = UpdateValues(connection);
            UpdateRows(news, connection);
            return;
        }

        /// <summary>
        /// Full current Event schema, used when the Parent step recreates the table. It already
        /// includes RecursiveMode, Revert and a unique constraint on Path, SyncType and EventType.
        /// Because of IF NOT EXISTS, an Event table that is still present is left untouched.
        /// </summary>
        private static string GetNewTableCreationString()
        {
            return "CREATE TABLE IF NOT EXISTS 'Event' (ID	CHAR(36)," +
                                                  "SyncType VARCHAR(50) NOT NULL, " +
                                                  "SyncStatus	VARCHAR(50) NOT NULL, " +
                                                  "SyncDirection	VARCHAR(50) NOT NULL, " +
                                                  "HighPriority	VARCHAR(5) DEFAULT 'False', " +
                                                  "EventType	VARCHAR(50) NOT NULL, " +
                                                  "NodeType	VARCHAR(50) NOT NULL, " +
                                                  "Path	TEXT NOT NULL, " +
                                                  "Parent TEXT NOT NULL, " +
                                                  "RecursiveMode VARCHAR(50) DEFAULT 'None', " +
                                                  "Revert VARCHAR(5) DEFAULT 'False', " +
                                                  "PRIMARY KEY(ID), " +
                                                  "UNIQUE(Path, SyncType, EventType));";
        }

        /// <summary>
        /// IndexInfo keys rows by ID and allows one row per RelativePath.
        /// </summary>
        private static string GetIndexInfoTable()
        {
            return "CREATE TABLE IF NOT EXISTS 'IndexInfo' (ID CHAR(36), " +
                                                         "RelativePath TEXT NOT NULL UNIQUE, " +
                                                         "Parent TEXT NOT NULL, " +
                                                         "IndexType VARCHAR(50) NOT NULL, " +
                                                         "IndexReason VARCHAR(50) NOT NULL, " +
                                                         "IndexSolution VARCHAR(50) NOT NULL, " +
                                                         "NodeType VARCHAR(50) NOT NULL, " +
                                                         "EventType VARCHAR(50) NOT NULL, " +
                                                         "PRIMARY KEY(ID), " +
                                                         "UNIQUE(RelativePath));";
        }

        /// <summary>
        /// IgnoreEvents declares no primary key. One row is allowed per Path and SyncType pair, and
        /// PathKey may be NULL.
        /// </summary>
        private static string GetIgnoreEventTable()
        {
            return "CREATE TABLE IF NOT EXISTS 'IgnoreEvents' (ID CHAR(36), " +
                                             "SyncType VARCHAR(50) NOT NULL, " +
                                             "SyncDirection VARCHAR(50) NOT NULL, " +
                                             "EventType VARCHAR(50) NOT NULL, " +
                                             "NodeType VARCHAR(50) NOT NULL, " +
                                             "Path TEXT NOT NULL, " +
                                             "PathKey TEXT, " +
                                             "Parent TEXT NOT NULL, " +
                                             "Revert VARCHAR(5) DEFAULT 'False', " +
                                             "UNIQUE(Path, SyncType));";
        }

        /// <summary>
        /// This table already has CreationTime, which is why Upgrade adds that column only in its
        /// else-if branch.
        /// </summary>
        private static string GetFileSystemEventsTable()
        {
            return "CREATE TABLE IF NOT EXISTS 'FileSystemEventsToHandle' (ID CHAR(36), " +
                                                         "Path TEXT NOT NULL, " +
                                                         "EventType VARCHAR(50) NOT NULL, " +
                                                         "NodeType VARCHAR(50) NOT NULL, " +
                                                         "RenameCandidate VARCHAR(5) DEFAULT 'False', " +
                                                         "CreationTime TIMESTAMP," +
                                                         "PRIMARY KEY(ID));";
        }

        /// <summary>
        /// PathsToIndex keys rows by ID only; Path is not unique, so the same path can appear in
        /// several rows.
        /// </summary>
        private static string GetPathsToIndexTable()
        {
            return "CREATE TABLE IF NOT EXISTS 'PathsToIndex' (ID CHAR(36), " +
                                             "Path TEXT NOT NULL, " +
                                             "Action TEXT NOT NULL, " +
                                             "EventType VARCHAR(50) NOT NULL, " +
                                             "NodeType VARCHAR(50) NOT NULL, " +
                                             "SyncPathType TEXT NOT NULL, " +
                                             "IsRenameCandidate VARCHAR(5) DEFAULT 'False', " +
                                             "PRIMARY KEY(ID));";
        }

        /// <summary>
        /// EventsToHandle has the Event columns plus a required PathKey, and no unique constraint
        /// beyond the ID key.
        /// </summary>
        private static string GetEventsToHandleTable()
        {
            return "CREATE TABLE IF NOT EXISTS 'EventsToHandle' (ID	CHAR(36)," +
                                                      "SyncType VARCHAR(50) NOT NULL, " +
                                                      "SyncStatus	VARCHAR(50) NOT NULL, " +
                                                      "SyncDirection	VARCHAR(50) NOT NULL, " +
                                                      "HighPriority	VARCHAR(5) DEFAULT 'False', " +
                                                      "EventType	VARCHAR(50) NOT NULL, " +
                                                      "NodeType	VARCHAR(50) NOT NULL, " +
                                                      "Path	TEXT NOT NULL, " +
                                                      "PathKey TEXT NOT NULL, " +
                                                      "Parent TEXT NOT NULL, " +
                                                      "RecursiveMode VARCHAR(50) DEFAULT 'None', " +
                                                      "Revert VARCHAR(5) DEFAULT 'False', " +
                                                      "PRIMARY KEY(ID));";
        }
        /// <summary>
        /// Issues one parameterized UPDATE per entry whose Changed flag is set, matching event_temp
        /// rows by ID; entries with Changed false are skipped. An ID missing from event_temp
        /// updates nothing and raises no error.
        /// </summary>
        private static void UpdateRows(List<NewEvent> updates, SQLiteConnection connection)
        {
            foreach (var update in updates)
            {
                if (update.Changed)
                {
                    using (var cmd = new SQLiteCommand("UPDATE event_temp SET EventType= @EventType , Parent = @Parent WHERE ID = @Id ", connection))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@Id", update.Id));
                        cmd.Parameters.Add(new SQLiteParameter("@EventType", update.EventType));
                        cmd.Parameters.Add(new SQLiteParameter("@Parent", update.Parent));

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Maps each Event row to a NewEvent with the translated event type and the parent computed
        /// from Path. Changed is true when the type was translated or when the computed parent
        /// differs from the row's Path value; for Path "docs/a.txt", the parent "docs" differs, so
        /// the row is marked. Every row read is returned, changed or not.
        /// </summary>
        private static List<NewEvent> UpdateValues(SQLiteConnection connection)
        {
            List<Dictionary<string, string>> rows = GetEventIpgradeRows(connection);
            List<NewEvent> update = new List<NewEvent>();
            foreach (var row in rows)
            {
                var newEvent = new NewEvent();
                newEvent.Id = row["ID"];
                newEvent.EventType = UpgradeEventType(row["EventType"]);
                newEvent.Parent = CalculateParent(row["Path"]);
                newEvent.Changed = (newEvent.EventType != row["EventType"] || (newEvent.Parent != row["Path"]));
                update.Add(newEvent);
            }
            return update;
        }

        /// <summary>
        /// Case-sensitive mapping: "Conflict" and "FailedPath" become "DataUpdated", and any other
        /// string, including "conflict", is returned unchanged.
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
                    {
                        return old;
                    }
            }
        }

        private static string CalculateParent(string path)
        {
            return GetParent(path);
        }

        /// <summary>
        /// Turns every '/' into the platform separator, trims trailing separators, and returns the
        /// part before the last separator. On Windows, "docs/sub/a.txt" gives "docs\sub", and both
        /// "docs/" and "a.txt" give "" because no separator is left after trimming. "\a" also gives
        /// "", since the separator is at index 0. A null path throws from Replace.
        /// </summary>
        public static string GetParent(string path)
        {
            string parent = string.Empty;

            path = path.Replace('/', Path.DirectorySeparatorChar);
            var curentPath = path.TrimEnd(Path.DirectorySeparatorChar);

            if (curentPath.Contains(Path.DirectorySeparatorChar))
            {
                var idx = curentPath.LastIndexOf(Path.DirectorySeparatorChar);
                parent = curentPath.Substring(0, idx);
            }
            else
            {
                parent = "";
            }

            return parent;
        }


        /// <summary>
        /// Reads ID, Path and EventType from Event, not from event_temp; both hold the same rows at
        /// the point AlterColums runs.
        /// </summary>
        private static List<Dictionary<string, string>> GetEventIpgradeRows(SQLiteConnection connection)
        {
            using (var selectCmd = new SQLiteCommand(string.Format("SELECT ID, Path, EventType FROM Event"), connection))
            {
                return GetRows(selectCmd);
            }
        }

        /// <summary>
        /// Reads the first Settings row named 'Version'; with none, it returns Id "-1" and the
        /// client version. new Version throws on a Value that is not a valid version string, such
        /// as the empty string GetRows produces for NULL. The query has no ORDER BY, so when there
        /// are several Version rows, SQL does not define which one comes first.
        /// </summary>
        private static ArchiveVersion GetArchiveVersion(SQLiteConnection connection)
        {
            ArchiveVersion result = new ArchiveVersion
            {
                Id = "-1",
                Version = Settings.ClientVersion,
            };
            using (var selectCmd = new SQLiteCommand(string.Format("SELECT * FROM Settings where Name = 'Version'"), connection))
            {
                var rows = GetRows(selectCmd);
                if (rows.Count > 0)
                {
                    var row = rows[0];
                    result.Id = row["ID"];
                    result.Version = new Version(row["Value"]);
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the whole result into a DataTable and converts each row into a dictionary from
        /// column name to the text of the value. NULL becomes "" because DBNull.ToString returns an
        /// empty string. Lookups use the exact column name, so a missing key throws
        /// KeyNotFoundException. The reader is closed before the method returns, which lets callers
        /// run updates on the same connection afterwards.
        /// </summary>
        private static List<Dictionary<string, string>> GetRows(SQLiteCommand selectCmd)
        {
            var rows = new List<Dictionary<string, string>>();
            using (var reader = selectCmd.ExecuteReader())
            {
                using (DataTable dt = new DataTable())
                {
                    dt.Load(reader);

                    foreach (DataRow row in dt.Rows)
                    {
                        Dictionary<string, string> rowResult = new Dictionary<string, string>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            rowResult[col.ColumnName] = row[col].ToString();
                        }
                        rows.Add(rowResult);
                    }
                }
            }
            return rows;
        }
    }
}
