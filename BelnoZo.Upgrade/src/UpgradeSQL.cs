using System;
using System.Collections.Generic;
using System.Text;
using Utilities.ErrorReporting;
using System.Data.SQLite;
using Utilities;
using BelnoZo.Business;


namespace BelnoZo.Upgrade
{
    /// <summary>
    /// Static holder for the upgrade routine; it has no instance state, and the connection is
    /// passed explicitly to CleanUpTables.
    /// </summary>
    public class UpgradeSQL
    {
        /// <summary>
        /// Returns true when every statement either succeeded or failed only with its list's
        /// tolerated "already done" error. Returns false if the connection could not be opened or
        /// any other statement failed. Failures are reported through logError and never thrown to
        /// the caller.
        /// </summary>
        public static Boolean update()
        {
            // Starts as null so the finally block can tell whether a connection object was ever
            // created; the constructor or Open may throw first.
            SQLiteConnection sqlConn = null;
            // Starts true and is cleared by any logged failure; tolerated duplicate or
            // missing-object errors leave it untouched.
            Boolean success = true;

            try
            {
                // The connection string is just "Data Source=" plus this path, so the database
                // file at that path is the one being upgraded.
                String databasePath = Settings.DatabasePath;
                // The path is inserted through String.Format, so a path holding ";" would be read
                // as the start of another connection-string key.
                sqlConn = new SQLiteConnection(String.Format("Data Source={0}", databasePath));
                // Every statement below, including those run in CleanUpTables, goes through this
                // one open connection.
                sqlConn.Open();

                //This is run each time of cause...
                List<String> sqlStatements = new List<String>();
                // Each list is run by its own loop, and each loop tolerates a different error
                // message. A new statement must go into the list whose tolerated error matches
                // what a rerun on an already upgraded database would raise.
                List<String> sqlAlterStatements = new List<String>();
                List<String> sqlCreateStatements = new List<String>();
                List<String> sqlDropStatements = new List<String>();
                List<String> sqlInsertStatements = new List<String>();
                // In the C# literal, '\\\\' becomes two backslashes in the SQL text. SQLite does
                // not treat backslash as an escape inside single quotes, so the WHERE compares
                // against a value holding two backslash characters.
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE UnisonPattern = 'Name (.*):[^\\\\]';");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '(.*):[^\\\\]';");
                // Plain DELETEs of patterns that are no longer wanted; on later runs they match no
                // rows and do nothing.
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE UnisonPattern = 'Name .obteza';");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE UnisonPattern = 'Name .dornevio';");
                // Adds the "Name " prefix to a bare stored pattern. The WHERE matches only the
                // bare form, so once a row is rewritten, later runs leave it alone. For example, a
                // row holding 'Thumbs.db' becomes 'Name Thumbs.db' on the first run and is
                // unaffected afterwards.
                sqlStatements.Add("UPDATE SystemIgnore SET UnisonPattern = 'Name Thumbs.db' WHERE UnisonPattern = 'Thumbs.db';");                                                                     //Windows system file
                sqlStatements.Add("UPDATE SystemIgnore SET UnisonPattern = 'Name .DS_Store' WHERE UnisonPattern = '.DS_Store';");                                                                     //MacOS system file
                sqlStatements.Add("UPDATE SystemIgnore SET UnisonPattern = 'Name *.tmp' WHERE UnisonPattern = '*.tmp';");                                                                             //Application specific system file
                sqlStatements.Add("UPDATE SystemIgnore SET UnisonPattern = 'Name ~*' WHERE UnisonPattern = '~*';");                                                                                   //Application specific system file
                sqlStatements.Add("UPDATE SystemIgnore SET UnisonPattern = 'Name *~' WHERE UnisonPattern = '*~';");                                                                                   //Application specific system file
                sqlStatements.Add("UPDATE SystemIgnore SET UnisonPattern = 'Name .unison.*.unison.tmp' WHERE UnisonPattern = '.unison.*.unison.tmp';");
                sqlStatements.Add("UPDATE SystemIgnore SET UnisonPattern = 'Name RECYCLER' WHERE UnisonPattern = 'RECYCLER';");                                                                       //Windows system folder
                sqlStatements.Add("UPDATE SystemIgnore SET UnisonPattern = 'Name Recycled' WHERE UnisonPattern = 'Recycled';");                                                                       //Windows system folder
                sqlStatements.Add("UPDATE SystemIgnore SET UnisonPattern = 'Name .nfs*' WHERE UnisonPattern = '.nfs*';");
                sqlStatements.Add("UPDATE SystemIgnore SET UnisonPattern = 'Name .DAV' WHERE UnisonPattern = '.DAV';");
                // This UnisonPattern change and the FSWatcherPattern change on the next line
                // belong together. Each column is matched on its own old value, so a row is only
                // fully migrated if both of its old values are present.
                sqlStatements.Add("UPDATE SystemIgnore SET UnisonPattern = 'Regex ^[A-F0-9]{6}00$' WHERE UnisonPattern = 'Regex ^[A-Z0-9]{8}$';");                                                  //Application specific system file
                sqlStatements.Add("UPDATE SystemIgnore SET FSWatcherPattern = '^[A-F0-9]{6}00$' WHERE FSWatcherPattern = '^[A-Z0-9]{8}$';");
                // Each DELETE is paired with the INSERT that follows it. Removing any row with the
                // same FSWatcherPattern first keeps a rerun from adding a second copy of the same
                // pattern.
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '\\.TMP$';");
                // The IDs are fixed GUID strings, and CreationDstamp is the literal '1'. Each
                // INSERT in this list uses its own ID, so a new pattern needs a new unique ID.
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17401','\\.TMP$','Name *.TMP','1');");      //Application specific system file
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '\\$VAULT$.AVG';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17399','\\$VAULT$.AVG','Name $VAULT$.AVG','1');"); //Application specific system file
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^sal\\.xls\\.exe$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17400','^sal\\.xls\\.exe$','Name sal.xls.exe','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^Cache';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17402','^Cache','Name Cache*','1');");
                // Here the C# text '^\\\\.Trash' reaches SQLite as ^\\.Trash with two backslashes.
                // The DELETE must be written with exactly the same escaping as the INSERT below
                // it, or it will not match the row that an earlier run inserted.
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^\\\\.Trash';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17403','^\\\\.Trash','Name .Trash*','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^\\\\.VolumeIcon.icns$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17404','^\\\\.VolumeIcon.icns$','Name .VolumeIcon.icns','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^\\\\.HSicon$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17405','^\\\\.HSicon$','Name .HSicon','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^Temporary';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17406','^Temporary','Name Temporary*','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^\\\\.Temporary$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17407','^\\\\.Temporary$','Name .Temporary*','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^TheFindByContextFolder$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17408','^TheFindByContextFolder$','Name TheFindByContextFolder','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^TheVolumeSettingsFolder$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17409','^TheVolumeSettingsFolder$','Name TheVolumesFolder','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^\\\\.Metadata$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17410','^\\\\.Metadata$','Name .Metadata','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^\\\\.filler\\\\.idsff$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17411','^\\\\.filler\\\\.idsff$','Name .filler.idsff','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^\\\\.Spotlight$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17412','^\\\\.Spotlight$','Name .Spotlight','1');");       //MacOS system file
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^\\\\.CFUserTextEncoding$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17413','^\\\\.CFUserTextEncoding$','Name .CFUserTextEncoding','1');"); //MacOS system file
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^\\\\.FCBIndex$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17414','^\\\\.FCBIndex$','Name .FBCIndex','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^\\\\.FCBLockFolder$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17415','^\\\\.FCBLockFolder$','Name .FBCLockFolder','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '\\.fuse_hidden';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17416','\\.fuse_hidden','Name .fuse_hidden*','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^\\._';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17417','^\\._','Name ._*','1');");
                // Two DELETEs precede this INSERT: one removes rows stored with the form used by
                // the INSERT below, the other removes rows stored with the anchored,
                // double-backslash form. A rerun therefore ends with one row regardless of which
                // form was present.
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '\\.fseventsd';");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^\\\\.fseventsd$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17418','\\.fseventsd','Name .fseventsd','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '\\.Trashes';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17419','\\.Trashes','Name .Trashes','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '\\.~lock\\..*#';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17420','\\.~lock\\..*#','Name .~lock.*#','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '\\.encfs6\\.xml';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17421','\\.encfs6\\.xml','Name .encfs6.xml','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '\\.Spotlight-V100';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17422','\\.Spotlight-V100','Name .Spotlight-V100','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '\\..*\\.swp$';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17423','\\..*\\.swp$','Name .*.swp','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^\\$AVG';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17424','^\\$AVG','Name $AVG','1');");
                sqlStatements.Add("DELETE FROM SystemIgnore WHERE FSWatcherPattern = '^Quarantined Items';");
                sqlStatements.Add("INSERT INTO SystemIgnore(ID, FSWatcherPattern, UnisonPattern, CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17425','^Quarantined Items','Name Quarantined Items','1');");
                // Kept apart from sqlStatements because its loop ignores a "not unique" error on
                // Name. The row is inserted once, and later runs fail quietly. The encoded Value
                // is stored exactly as written.
                sqlInsertStatements.Add("INSERT INTO Setting(ID, Name, Value, CreationDstamp) VALUES ('e6480138-662f-41ee-8937-8e90fcd50b06', 'TrialApplicable', 'zBtR9DgDU9iZ6vi45n4aAA==', '1');");

                Boolean cleanupTables = (Settings.DatabaseVersion < new Version(3, 3, 2, 6));

                //Alter statements REMEMBER for each DataBase UPGRADE!!!
                sqlAlterStatements.Add("ALTER TABLE workspace ADD COLUMN Type TEXT;");                                              //3.0
                // Every ALTER is attempted on every run. On a database that already has the
                // column, SQLite raises "duplicate column name", which the alter loop ignores, so
                // new columns can simply be appended to this list.
                sqlAlterStatements.Add("ALTER TABLE localreplica ADD COLUMN CurrentPath TEXT;");                                    //3.0
                // With SQLite ADD COLUMN, existing rows read the DEFAULT value, so rows already
                // present get Size 0 rather than NULL.
                sqlAlterStatements.Add("ALTER TABLE localreplica ADD COLUMN Size TEXT DEFAULT 0;");                                 //3.0
                sqlAlterStatements.Add("ALTER TABLE account ADD COLUMN Version TEXT;");                                             //3.0
                sqlAlterStatements.Add("ALTER TABLE account ADD COLUMN Trial TEXT DEFAULT False;");                                 //3.0
                sqlAlterStatements.Add("ALTER TABLE account ADD COLUMN TrialExpiryDstamp TEXT DEFAULT 1;");                         //3.0
                sqlAlterStatements.Add("ALTER TABLE account ADD COLUMN OpenSSHServerPrivateKey TEXT;");                             //3.0
                sqlAlterStatements.Add("ALTER TABLE account ADD COLUMN SSLTunnelCert TEXT;");                                       //3.0
                sqlAlterStatements.Add("ALTER TABLE workspace ADD COLUMN Unicode TEXT Default 'False';");                           //3.3.2
                // Existing Workspace rows take this fixed URL as their StorageApiUrl.
                // CleanUpTables later copies that value into the rebuilt table.
                sqlAlterStatements.Add("ALTER TABLE workspace ADD COLUMN StorageApiUrl TEXT Default 'https://secure001.storage.example/storage-service/storage_api/storage_rest.php';");
                sqlAlterStatements.Add("ALTER TABLE userignore ADD COLUMN UnisonType TEXT Default 'Path';");                             //3.3.2
                sqlAlterStatements.Add("ALTER TABLE Workspace ADD COLUMN AllowWidget TEXT Default False;");                             //3.3.3
                sqlAlterStatements.Add("ALTER TABLE Workspace ADD COLUMN AllowFolderLink TEXT Default False;");                         //3.3.3
                // SQLite table names are not case sensitive, so "User", "Workspace" and
                // "workspace" in these statements address the same tables regardless of spelling.
                sqlAlterStatements.Add("ALTER TABLE User ADD COLUMN AccountName TEXT;");                                                //3.3.3
                sqlAlterStatements.Add("ALTER TABLE User ADD COLUMN AllowWidget TEXT Default False;");                                  //3.3.3
                sqlAlterStatements.Add("ALTER TABLE User ADD COLUMN AllowFolderLink TEXT Default False;");                              //3.3.3
                sqlAlterStatements.Add("ALTER TABLE User ADD COLUMN AllowInvite TEXT Default False;");                                  //3.3.3
                sqlAlterStatements.Add("ALTER TABLE User ADD COLUMN AllowEmail2Folder TEXT Default True;");                             //3.3.3
                sqlAlterStatements.Add("ALTER TABLE User ADD COLUMN AccessType TEXT Default 'ReadWrite';");                             //3.3.3
                sqlAlterStatements.Add("ALTER TABLE Workspace ADD COLUMN AllowManualRevisions TEXT Default True;");                     //3.3.4
                // The alters must run before CleanUpTables, whose INSERT ... SELECT reads columns
                // such as Unicode, StorageApiUrl, Version and Trial from the renamed old tables.
                // Without these alters, that SELECT fails with a missing-column error.
                sqlAlterStatements.Add("ALTER TABLE SyncPath ADD COLUMN SyncDirection TEXT Default 'TwoWay';");                          //3.3.5
                sqlAlterStatements.Add("ALTER TABLE Acl ADD COLUMN Status TEXT Default 'Active';");                                      //3.3.6
                sqlAlterStatements.Add("ALTER TABLE account ADD COLUMN CryptKey TEXT;");                                             //3.3.6
                sqlAlterStatements.Add("ALTER TABLE Synchronizer ADD COLUMN LocalRootAlias TEXT;");                                 //3.3.6


                //"Ignore origin" have been removed - ie. "Drop Table"
                sqlDropStatements.Add("Drop Table WorkspaceFile;");
                // DROP statements without IF EXISTS raise "no such table" once a table is gone,
                // and the drop loop ignores that error.
                sqlDropStatements.Add("Drop Table WorkspaceFileNote;");
                sqlDropStatements.Add("Drop Table FileRename;");
                sqlDropStatements.Add("Drop Table FolderRename;");


                //Execute "Alter" and "Create" statements
                foreach (String sql in sqlStatements)
                {
                    // No error is tolerated in this loop, so any failing DELETE, UPDATE or INSERT
                    // of an ignore pattern clears success. The remaining statements still run.
                    try
                    {
                        // A fresh command is created for each statement on the shared connection,
                        // and each statement is committed on its own. No transaction groups them.
                        SQLiteCommand command = new SQLiteCommand(sqlConn);
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        success = false;
                        logError(ex);
                    }
                }

                // Runs before the alters, so the Setting table and its Name and Value columns must
                // already exist for these inserts to succeed.
                foreach (String sql in sqlInsertStatements)
                {
                    try
                    {
                        SQLiteCommand command = new SQLiteCommand(sqlConn);
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // The tolerance depends on the exact wording of the SQLite error message.
                        // If the library words a uniqueness failure differently, duplicates on
                        // rerun are logged and clear success.
                        if (!ex.Message.Contains("column Name is not unique"))
                        {
                            success = false;
                            logError(ex);
                        }
                    }
                }

                // The tolerated "duplicate column name" text is what SQLite raises when an ALTER
                // adds a column that already exists.
                foreach (String sql in sqlAlterStatements)
                {
                    try
                    {
                        SQLiteCommand command = new SQLiteCommand(sqlConn);
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // Any other ALTER failure counts as a real error, for example a missing
                        // table. Processing continues with the next ALTER.
                        if (!ex.Message.Contains("duplicate column name"))
                        {
                            success = false;
                            logError(ex);
                        }
                    }
                }

                // Creation failures whose message contains "already exists" are treated as already
                // done, so CREATE TABLE statements added here can be rerun freely.
                foreach (String sql in sqlCreateStatements)
                {
                    try
                    {
                        SQLiteCommand command = new SQLiteCommand(sqlConn);
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        if (!ex.Message.Contains("already exists"))
                        {
                            success = false;
                            logError(ex);
                        }
                    }
                }

                // Drops run after the alters and creates. Ignoring "no such table" makes each drop
                // succeed once, and later runs only produce the ignored error.
                foreach (String sql in sqlDropStatements)
                {
                    try
                    {
                        SQLiteCommand command = new SQLiteCommand(sqlConn);
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        if (!ex.Message.Contains("no such table"))
                        {
                            success = false;
                            logError(ex);
                        }
                    }
                }

                // Each of the three type renames has its own try, so a failure in one still lets
                // the other two run.
                try
                {
                    SQLiteCommand command = new SQLiteCommand(sqlConn);
                    // This runs before the plain "Team Fileserver" rename. Rows typed 'Public
                    // Fileserver' become 'TeamFileserver' with the guest flag set in one step.
                    command.CommandText = "UPDATE Workspace SET Type='TeamFileserver', AllowInvitesByGuests='True' WHERE Type='Public Fileserver';";
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    success = false;
                    logError(ex);
                }

                try
                {
                    SQLiteCommand command = new SQLiteCommand(sqlConn);
                    // Only exact matches change. A row already holding 'TeamFileserver' is left
                    // alone, so reruns are harmless.
                    command.CommandText = "UPDATE Workspace SET Type='TeamFileserver' WHERE Type='Team Fileserver';";
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    success = false;
                    logError(ex);
                }

                try
                {
                    SQLiteCommand command = new SQLiteCommand(sqlConn);
                    // Like the rename above, this only changes rows that still hold the old spaced
                    // spelling.
                    command.CommandText = "UPDATE Workspace SET Type='PersonalFileserver' WHERE Type='Personal Fileserver';";
                    command.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    success = false;
                    logError(ex);
                }
                // Runs last, after the column alters and type renames. The rebuilt tables
                // therefore copy the already updated values.
                if (cleanupTables)
                {
                    // CleanUpTables reports its own errors. Here its result is only folded into
                    // success.
                    if (!CleanUpTables(sqlConn))
                    {
                        success = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Reached when reading settings, building the connection or opening it throws, or
                // when any code not wrapped by an inner try fails. The statements after that point
                // are skipped.
                success = false;
                logError(e);
                // Returns false directly. The finally block still runs first and closes the
                // connection.
                return false;
            }
            finally
            {
                // The connection exists only if the constructor succeeded; Close is called even if
                // Open failed.
                if (sqlConn != null) sqlConn.Close();
            }

            // True only when no logged failure occurred in any step.
            return success;
        }

        /// <summary>
        /// Rebuilds the Account and Workspace tables by renaming each to a "_old" table, creating a
        /// new table with the listed columns, copying the listed fields across and dropping the old
        /// table. The two tables are handled in separate try blocks, so an Account failure does not
        /// stop the Workspace rebuild. Returns false if either block threw; each error is logged.
        /// </summary>
        private static Boolean CleanUpTables(SQLiteConnection sqlConn)
        {
            // Stays true only if both rebuild blocks complete without an exception.
            Boolean success = true;
            //Cleanup Account
            try
            {

                List<String> sqlStatements = new List<String>();
                // Renaming first frees the Account name for the new table while keeping all rows
                // in account_old for the copy.
                sqlStatements.Add("ALTER TABLE Account RENAME TO account_old;");
                // The new table keeps only the columns listed here. Columns the old table had
                // beyond these are lost when account_old is dropped.
                StringBuilder createTable = new StringBuilder("Create Table Account (");
                createTable.Append("ID                                      Text            Primary Key     Not Null,");
                createTable.Append("Address                                 Text,");
                createTable.Append("City                                    Text,");
                createTable.Append("Country                                 Text,");
                createTable.Append("Email                                   Text,");
                createTable.Append("Name                                    Text,");
                createTable.Append("PwdEnc                                  Text,");
                createTable.Append("PwdMD5                                  Text,");
                createTable.Append("ServerPrivateKey                        Text,");
                createTable.Append("OpenSSHServerPrivateKey                 Text,");
                createTable.Append("SSLTunnelCert                           Text,");
                createTable.Append("CryptKey                                Text,");
                createTable.Append("ServerUserName                          Text,");
                createTable.Append("State                                   Text,");
                createTable.Append("ZipCode                                 Text,");
                // An INSERT ... SELECT that passes an explicit NULL into a Not Null column fails
                // in SQLite; the Default applies only when the column is omitted. An old row with
                // NULL Confirmed, Trial or TrialExpiryDstamp therefore makes the copy throw.
                createTable.Append("Confirmed                               Text            Not Null        Default 'False',");
                createTable.Append("ConfirmationExpiryDStamp                Text,");
                createTable.Append("Telephone                               Text,");
                createTable.Append("Version                                 Text,");
                createTable.Append("Trial                                   Text            Not Null        Default 'False',");
                createTable.Append("TrialExpiryDstamp                       Text            Not Null        Default '1',");
                createTable.Append("CreationDstamp                          Text");
                createTable.Append(");");
                sqlStatements.Add(createTable.ToString());


                // The same list serves as both the INSERT column list and the SELECT list, so
                // every name must exist in both the old and the new table. A column of the new
                // table that is missing here starts as NULL or its default in the copied rows.
                StringBuilder targetFields = new StringBuilder("ID, ");
                targetFields.Append("Address, ");
                targetFields.Append("City, ");
                targetFields.Append("Country, ");
                targetFields.Append("Email, ");
                targetFields.Append("Name, ");
                targetFields.Append("PwdEnc, ");
                targetFields.Append("PwdMD5, ");
                targetFields.Append("ServerPrivateKey, ");
                targetFields.Append("OpenSSHServerPrivateKey, ");
                targetFields.Append("SSLTunnelCert, ");
                targetFields.Append("ServerUserName, ");
                targetFields.Append("State, ");
                targetFields.Append("ZipCode, ");
                targetFields.Append("Confirmed, ");
                targetFields.Append("ConfirmationExpiryDStamp, ");
                targetFields.Append("Telephone, ");
                targetFields.Append("Version, ");
                targetFields.Append("Trial, ");
                targetFields.Append("TrialExpiryDstamp, ");
                targetFields.Append("CreationDstamp");

                // Builds "INSERT INTO Account(ID, Address, ..., CreationDstamp) SELECT ID,
                // Address, ..., CreationDstamp FROM account_old;", which copies the fields by
                // position.
                StringBuilder copy = new StringBuilder("INSERT INTO Account(");
                copy.Append(targetFields.ToString());
                copy.Append(") SELECT ");
                copy.Append(targetFields.ToString());
                copy.Append(" FROM account_old;");
                sqlStatements.Add(copy.ToString());
                // The drop comes last, so the old data is only removed after the copy statement
                // has run.
                sqlStatements.Add("DROP TABLE account_old;");

                // There is no per-statement catch and no transaction. The first failing statement
                // jumps to the catch below and skips the rest, and the statements already run stay
                // applied.
                foreach (String sql in sqlStatements)
                {
                    SQLiteCommand command = new SQLiteCommand(sqlConn);
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Clears success but lets the Workspace rebuild still run.
                success = false;
                logError(ex);
            }
            //Cleanup Workspace
            try
            {

                List<String> sqlStatements = new List<String>();
                // Same rename, create, copy and drop sequence as for Account, applied to
                // Workspace.
                sqlStatements.Add("ALTER TABLE Workspace RENAME TO workspace_old;");

                StringBuilder createTable = new StringBuilder("Create Table Workspace (");
                createTable.Append("ID                                      Text            Primary Key     Not Null,");
                // AllowManualRevisions is not in targetFields below, so every copied row gets the
                // default 'True' whatever the old table held.
                createTable.Append("AllowManualRevisions                    Text                            Not Null                Default 'True',");
                createTable.Append("AutoConnect                             Text                            Not Null                Default 'True',");
                createTable.Append("Email2FolderOnlyAllowTeamMembers        Text                            Not Null                Default 'False',");
                createTable.Append("Label                                   Text,");
                createTable.Append("Name                                    Text,");
                createTable.Append("LastUpdateDstamp                        Text,");
                createTable.Append("LocalReplicaID                          Text,");
                createTable.Append("SynchronizerID                          Text,");
                createTable.Append("FullSyncStatus                          Text,");
                createTable.Append("Type                                    Text,");
                createTable.Append("CreationDstamp                          Text,");
                // Unicode is nullable here, so NULLs copied from the old table stay NULL. The
                // default only fills rows inserted without this column.
                createTable.Append("Unicode                                 Text                                                   Default 'False',");
                createTable.Append("StorageApiUrl                           Text");



                createTable.Append(");");
                sqlStatements.Add(createTable.ToString());


                // Columns of the old Workspace table that are not listed here are not copied and
                // disappear with workspace_old. These include AllowWidget and AllowFolderLink
                // added by the alters.
                StringBuilder targetFields = new StringBuilder("ID, ");
                targetFields.Append("AutoConnect, ");
                targetFields.Append("Email2FolderOnlyAllowTeamMembers, ");
                targetFields.Append("Label, ");
                targetFields.Append("Name, ");
                targetFields.Append("LastUpdateDstamp, ");
                targetFields.Append("LocalReplicaID, ");
                targetFields.Append("SynchronizerID, ");
                targetFields.Append("FullSyncStatus, ");
                targetFields.Append("Type, ");
                targetFields.Append("CreationDstamp, ");
                targetFields.Append("Unicode, ");
                targetFields.Append("StorageApiUrl");


                // Builds the INSERT ... SELECT from workspace_old with the identical field list on
                // both sides.
                StringBuilder copy = new StringBuilder("INSERT INTO Workspace(");
                copy.Append(targetFields.ToString());
                copy.Append(") SELECT ");
                copy.Append(targetFields.ToString());
                copy.Append(" FROM workspace_old;");
                sqlStatements.Add(copy.ToString());
                sqlStatements.Add("DROP TABLE workspace_old;");

                // As with Account, the first exception skips the remaining Workspace statements.
                foreach (String sql in sqlStatements)
                {
                    SQLiteCommand command = new SQLiteCommand(sqlConn);
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Only this block's failure is recorded here; the Account result has already been
                // folded into success.
                success = false;
                logError(ex);
            }
            // False if either rebuild threw; callers get no detail beyond the logged errors.
            return success;
        }
        /// <summary>
        /// If SQL executed without exception then nothing happens
        /// </summary>
        /// <param name="ex">The exception</param>
        private static void logError(Exception ex)
        {
            // Every failure is reported under the same log code and message text, so only the
            // attached exception tells the failing statements apart.
            ErrorReporter.report(LogCode.SqlUpgradeFailed, "4.7 SQL upgrade (partly) failed.", ex);
        }


    }
}
