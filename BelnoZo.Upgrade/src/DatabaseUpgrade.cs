/*
 * Checks the roaming SQLite database for Setting rows that share an ID, rebuilds the file when it
 * finds any, and then applies version-based upgrades. Upgrade.upgrade passes both stored versions
 * to DatabaseUpgrade.update. That method asks RoamingRescue whether the file is corrupt, calls
 * Repair if so, and checks again. Upgrades run only if the database was never corrupt, or if
 * Repair reported success and the second check passes. In that case, each required upgrade from
 * UpgradeProvider runs, followed by RunOther, which adjusts local replica records and requests
 * client settings.
 */
namespace BelnoZo.Upgrade
{
    using ErrorHandling;

    using Logging;

    using BelnoZo.Business;
    using BelnoZo.Upgrade.Upgrades;

    using DaldeNor;

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.IO;
    using System.Linq;

    using Client.Workspace.Enums;

    using Utilities;

    using Settings = Business.Settings;

    internal class DatabaseUpgrade
    {
        /// <summary>
        /// Returns false if Repair fails, if the database is still corrupt after Repair, or if a
        /// required upgrade fails. RunOther still runs after a failed upgrade, because only the
        /// corruption result decides whether it is reached.
        /// </summary>
        public static bool update(Version pRoamingVersion, Version pLocalVersion)
        {
            RoamingRescue roamingRescue = new RoamingRescue(Table.RoamingDatabaseLocation);
            var success = true;
            if (roamingRescue.IsCorrupt())
            {
                success = roamingRescue.Repair();
                // When this second check finds no duplicates, success keeps the value Repair
                // returned.
                if (roamingRescue.IsCorrupt())
                {
                    success = false;
                    Console.WriteLine("Database is still corrupt");
                    DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.UpgradeFailed, "Database is still corrupt", null);
                }
            }
            if (success)
            {
                new UpgradeProvider(new VersionInfo(Table.RoamingDatabaseLocation, Table.LocalDatabaseLocation, pRoamingVersion, pLocalVersion)).Get().ForEach(
                    u =>
                        {
                            // After one upgrade fails, success stays false and no later upgrade is
                            // run. Required is still called on each remaining upgrade, because it
                            // is evaluated before success.
                            if ((u.Required()) && (success))
                            {
                                if (!u.Run())
                                {
                                    success = false;
                                }
                            }
                        });

                RunOther(pRoamingVersion, pLocalVersion);
            }

            return success;
        }

        private static void RunOther(Version pRoamingVersion, Version pLocalVersion)
        {
            if (pLocalVersion < new Version("7.8.13.2"))
            {
                // Every changed replica is collected here so that all of them are saved in one
                // Update call at the end.
                List<LocalReplica> convertedReplicas = new List<LocalReplica>();

                foreach (var lr in LocalReplicaFactory.getInstance().GetAll().Where(lr => !string.IsNullOrWhiteSpace(lr.DataLocation)))
                {
                    // The type is detected before the extension check. A replica whose detected
                    // type is SparseImage therefore gets its extension fixed in the same pass.
                    if (lr.Type == VirtualDriveImportOptions.Unknown)
                    {
                        lr.Type = BelnoZo.Business.VirtualDrive.vDriveFactory.autoDetect();
                        convertedReplicas.Add(lr);
                    }

                    if (CurrentEnvironment.Platform == OSPlatform.OSX && lr.DataLocation.EndsWith(".img", StringComparison.Ordinal) && lr.Type == VirtualDriveImportOptions.SparseImage)
                    {
                        // For example, a DataLocation of disk.img becomes disk.img.sparseimage.
                        lr.DataLocation += ".sparseimage";
                        // A replica that was already added by type detection is not added to the
                        // list a second time.
                        if (!convertedReplicas.Contains(lr))
                        {
                            convertedReplicas.Add(lr);
                        }
                    }
                }

                LocalReplicaFactory.getInstance().Update(convertedReplicas);
            }

            if (pRoamingVersion < new Version("7.0.4.4") && CurrentEnvironment.Platform == OSPlatform.OSX)
            {
                foreach (var lr in LocalReplicaFactory.getInstance().GetAll().Where(lr => !string.IsNullOrWhiteSpace(lr.PreferredPath)))
                {
                    Workspace workspace = WorkspaceFactory.getInstance().getByLocalReplica(lr);

                    // The preferred path is replaced by the mount directory the filesystem layer
                    // gives for the workspace label. Each replica is then saved on its own.
                    lr.PreferredPath = IO.Filesystem.Filesystem.Instance.GetMountDir(workspace.Label);
                    LocalReplicaFactory.getInstance().Update(lr);
                }
            }

            //update client settings if server is known
            if (!string.IsNullOrWhiteSpace(Settings.ServerHostname))
            {
                // The task is started with sendAsync, and its result is not awaited here.
                BelnoZo.Business.API.ApiTaskFactory.getInstance().GetClientSettings().sendAsync();
            }
        }
    }

    /// <summary>
    /// Detects and rebuilds a roaming database whose Setting table holds more than one row with the
    /// same ID. It works on the single file path given to the constructor.
    /// </summary>
    public class RoamingRescue
    {
        private class TempSetting
        {
            public Guid ID { get; set; }
            public string Name { get; set; }
            public string Value { get; set; }
        }
        private string _path;
        /// <summary>
        /// IsCorrupt fills this list with every Setting row it could read, and each call replaces
        /// the previous list.
        /// </summary>
        private List<TempSetting> _settingsFromCorruptDB;
        public RoamingRescue(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Queries Setting once per public property name of Settings, so rows whose Name matches no
        /// property are never read. A query or row that fails, such as an ID that is not a valid
        /// GUID string, is logged and skips only that name.
        /// </summary>
        public bool IsCorrupt()
        {
            var primaryKeys = typeof(Settings).GetProperties().Select(p => p.Name);
            _settingsFromCorruptDB = new List<TempSetting>();
            using (SQLiteConnection connection = new SQLiteConnection(new SQLiteConnectionStringBuilder
            {
                DataSource = _path
            }.ConnectionString))
            {
                connection.Open();
                foreach (var primaryKey in primaryKeys)
                {
                    try
                    {
                        using (SQLiteCommand command = new SQLiteCommand(connection))
                        {
                            command.CommandText = "SELECT * FROM Setting WHERE Name = @name";
                            command.Parameters.AddWithValue("@name", primaryKey);
                            using (var dataTable = new DataTable())
                            {
                                using (SQLiteDataReader sqlite_datareader = command.ExecuteReader())
                                {
                                    dataTable.Load(sqlite_datareader);
                                    sqlite_datareader.Close();
                                }

                                foreach (DataRow row in dataTable.Rows)
                                {
                                    _settingsFromCorruptDB.Add(new TempSetting
                                    {
                                        ID = new Guid((string)row["ID"]),
                                        Name = (string)row["Name"],
                                        Value = (string)row["Value"]
                                    });
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Failed for '{0}', reason: {1}", primaryKey, e.Message);
                    }
                }

                connection.Close();
            }

            // Corrupt means some ID appears in two or more collected rows. For example, two rows
            // named Theme and Language that both carry ID A form a group of size 2, so the result
            // is true. An empty or unreadable table counts as not corrupt.
            return _settingsFromCorruptDB.GroupBy(s => s.ID).Count(s => s.Count() > 1) != 0;
        }

        /// <summary>
        /// Reads all rows of the seven listed tables before CreateBackup moves the file away.
        /// Setting is not in the list, so the rebuilt file keeps whatever Setting rows the template
        /// holds. Any exception, including one from CreateBackup or an insert, returns false;
        /// otherwise the result is true.
        /// </summary>
        public bool Repair()
        {
            bool success = true;
            try
            {
                var tableToTablecontentsMap = new Dictionary<string, List<Dictionary<string, string>>>
                {
                    { "Account", new List<Dictionary<string, string>>()},
                    { "Notification", new List<Dictionary<string, string>>()},
                    { "UserIgnore", new List<Dictionary<string, string>>()},
                    { "Acl", new List<Dictionary<string, string>>()},
                    { "LocalReplica", new List<Dictionary<string, string>>()},
                    { "Permission", new List<Dictionary<string, string>>()},
                    { "Workspace", new List<Dictionary<string, string>>()}
                };
                using (SQLiteConnection connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = _path }.ConnectionString))
                {
                    connection.Open();
                    foreach (var tableName in tableToTablecontentsMap)
                    {
                        using (SQLiteCommand command = new SQLiteCommand(connection))
                        {
                            // An SQLite parameter cannot stand for a table name, so the fixed key
                            // from the map above is interpolated into the query.
                            command.CommandText = $"SELECT * FROM {tableName.Key}";
                            using (var dataTable = new DataTable())
                            {
                                using (SQLiteDataReader reader = command.ExecuteReader())
                                {
                                    dataTable.Load(reader);
                                    reader.Close();
                                }
                                tableName.Value.AddRange(DataTableToDictionaryList(dataTable));
                            }
                        }
                    }

                    connection.Close();
                }

                //remove bad file
                CreateBackup();

                //rewrite tables
                using (SQLiteConnection connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = Settings.RoamingDatabasePath }.ConnectionString))
                {
                    // The rows are inserted into the file at Settings.RoamingDatabasePath.
                    connection.Open();

                    foreach (var table in tableToTablecontentsMap)
                    {
                        foreach (var row in table.Value)
                        {
                            using (SQLiteCommand command = new SQLiteCommand(GetInsertStatement(table.Key, row.Keys), connection))
                            {
                                // A dictionary enumerates Keys and Values in matching order, so
                                // column n is paired with parameter @n.
                                command.Parameters.AddRange(row.Values.Select(ConvertToParameter).ToArray());
                                command.ExecuteNonQuery();
                            }
                        }
                    }

                    connection.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception happend {0}", e);
                return false;
            }

            return success;
        }

        /// <summary>
        /// Renames the database to path_c_backupN, where N is the count of files in its folder
        /// matching roaming.db_c_backup* plus shift. With two such backups present, the first try
        /// uses _c_backup2. A failed move is retried with shift raised by one until shift 10, and
        /// then the error is rethrown, for at most 11 attempts.
        /// </summary>
        private void CreateBackup(int shift = 0)
        {
            try
            {
                File.Move(_path, string.Format("{0}_c_backup{1}", _path, Directory.GetFiles(Path.GetDirectoryName(_path), "roaming.db_c_backup*").Count() + shift));
            }
            catch
            {
                if (shift < 10)
                {
                    CreateBackup(shift + 1);
                }
                else
                {
                    throw;
                }
            }
            // When no file remains at the path, the template is copied in. After a retried move,
            // the inner call has already done this, so the outer call finds the file and skips the
            // copy.
            if (!File.Exists(_path))
            {
                //copy template
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                // Outside Windows the template name is relative and resolves against the current
                // working directory. On Windows it is taken from the entry assembly's folder.
                string templateRoamingPath = "roaming.db";
                if (CurrentEnvironment.Platform == OSPlatform.Windows)
                {
                    templateRoamingPath = string.Format("{0}{1}{2}",
                        Directory.GetParent(System.Reflection.Assembly.GetEntryAssembly().Location).FullName,
                        Path.DirectorySeparatorChar,
                        "roaming.db");
                }

                try
                {
                    File.Copy(templateRoamingPath, _path, true);
                }
                catch
                {
                    // Any copy failure becomes an ArgumentException, which Repair catches and
                    // turns into false.
                    throw new ArgumentException("Roaming Database not found");
                }

                if (!File.Exists(_path))
                {
                    throw new ArgumentException("Roaming database not found");
                }
            }
        }

        private static SQLiteParameter ConvertToParameter(string value, int index)
        {
            return new SQLiteParameter(string.Format("@{0}", index), System.Data.DbType.String) { Value = (object)value ?? DBNull.Value };
        }

        string GetInsertStatement(string tableName, IEnumerable<string> columns)
        {
            string cmd = string.Join(", ", columns);
            string cmdVal = string.Join(", ", columns.Select((column, index) => { return string.Format("@{0}", index); }));
            return $"INSERT INTO {tableName}({cmd}) VALUES({cmdVal});";
        }

        /// <summary>
        /// Turns each row into a map from column name to the value's ToString text. Every non-null
        /// value is therefore later written back as a string parameter.
        /// </summary>
        static List<Dictionary<string, string>> DataTableToDictionaryList(DataTable dt)
        {
            var result = new List<Dictionary<string, string>>();
            foreach (DataRow dr in dt.Rows)
            {
                Dictionary<string, string> dictionaryRow = new Dictionary<string, string>();
                foreach (DataColumn col in dt.Columns)
                {
                    // A database NULL arrives as DBNull and is kept as null, so NULLs
                    // are written back as NULL.
                    dictionaryRow.Add(col.ColumnName, dr[col.ColumnName] == DBNull.Value ? null : dr[col.ColumnName].ToString());
                }
                result.Add(dictionaryRow);
            }
            return result;
        }
    }

    /// <summary>
    /// Deriving from MarshalByRefObject lets a caller in another application domain use an instance
    /// through a proxy.
    /// </summary>
    [Serializable]
    public class Upgrade : MarshalByRefObject
    {
        private static ILog Log = LogManager.GetClassLogger(typeof(Upgrade));

        /// <summary>
        /// Returns the result of DatabaseUpgrade.update unchanged.
        /// </summary>
        public bool upgrade(Version pRoamingVersion, Version pLocalVersion)
        {
            return DatabaseUpgrade.update(pRoamingVersion, pLocalVersion);
        }
    }
}
