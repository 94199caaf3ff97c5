/*
 * Exposes the client's configuration as static properties of the partial Settings class. Most
 * values live in the SettingFactory singleton; some per-device values live in LocalSettingFactory,
 * and a few come from the Windows registry, environment variables or branding. Folder and database
 * paths are resolved once, cached in static fields and created on disk when missing, and most of
 * them default to folders under ConfigDir. Most other properties read the store with a default,
 * parse the text and return it, and their setters store the value as text. A few getters clamp or
 * normalise values, and reading ServerHostname or Language can write resolved values back to the
 * store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using BelnoZo.Data;
using System.Reflection;
using BelnoZo.Branding;
using BelnoZo.Interfaces.Business;
using Microsoft.Win32;

using Utilities.Environment;
using DaldeNor;
using ErrorHandling;

namespace BelnoZo.Business
{
    public partial class Settings
    {
        #region Fixed Settings
        /// --- Fixed Setting : cannot be changed in the Client ---
        private static ISettingFactory SettingFactory
        {
            // Each access asks for the factory's singleton instance. This class keeps no
            // reference, so every setting read or write below goes through getInstance at the time
            // of the call.
            get { return BelnoZo.Business.SettingFactory.getInstance(); }
        }

        // define our logger
        protected static Logging.ILog Log = Logging.LogManager.GetClassLogger(typeof(Settings));

        /// <summary>
        /// Caches for the four resolved paths. Each getter treats null or empty as not yet
        /// resolved, so resetting one to an empty string makes the next read run the whole
        /// resolution, creation included, again.
        /// </summary>
        private static string _strConfigDir;
        private static string _strRoamingConfigDir;
        private static string _strLocalDatabasePath;
        private static string _strRoamingDatabasePath;

        /// <summary>
        /// Resolved once per process. The default is the per-user local application data folder
        /// joined with the brand's app name, and it is replaced by the registry value when the
        /// factory reports ConfigDir as fixed. The folder is then created if missing and marked
        /// hidden.
        /// </summary>
        public static string ConfigDir
        {
            get
            {
                if (String.IsNullOrEmpty(_strConfigDir))
                {
                    // LocalApplicationData is the non-roaming per-user folder, as opposed to the
                    // ApplicationData folder used by RoamingConfigDir below.
                    string documentsFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    string defaultConfigDir = documentsFolder + System.IO.Path.DirectorySeparatorChar + BrandSettings.AppName;
                    // A fixed ConfigDir takes its path only from the registry value and ignores
                    // the default built above.
                    if (SettingFactory.isFixed("ConfigDir"))
                    {
                        _strConfigDir = SettingFactory.getRegistryValue("ConfigDir");
                    }
                    else
                    {
                        _strConfigDir = defaultConfigDir;
                    }
                    DirectoryInfo directoryInfo = null;
                    // CreateDirectory returns the DirectoryInfo of the new folder directly. For an
                    // existing folder a new DirectoryInfo is built, and if that throws,
                    // directoryInfo stays null and the hiding step is skipped.
                    if (!Directory.Exists(_strConfigDir))
                    {
                        directoryInfo = Directory.CreateDirectory(_strConfigDir);
                    }
                    else
                    {
                        try
                        {
                            directoryInfo = new DirectoryInfo(_strConfigDir);
                        }
                        catch (Exception)
                        {
                            /// ignore silently or is it fatal later on, when trying to access database ?!
                        }
                    }
                    try
                    {
                        /// might throw
                        if (null != directoryInfo)
                        {
                            // Assigning Attributes replaces the whole attribute set with Directory
                            // plus Hidden, so other flags on the folder are cleared. Any failure,
                            // such as missing rights, is swallowed, and the path is still cached
                            // and returned.
                            directoryInfo.Attributes = FileAttributes.Directory | FileAttributes.Hidden;
                        }
                    }
                    catch (Exception)
                    {
                        /// Silently ignore if we cannot hide elements
                    }

                }
                // Later calls return the cached value without checking the disk, so a folder
                // deleted while the client runs stays missing until the next start.
                return _strConfigDir;
            }
        }

        /// <summary>
        /// Uses the same create-and-hide flow as ConfigDir, but rooted in the roaming
        /// ApplicationData folder and with no fixed-setting override. RoamingDatabasePath builds
        /// its default file path on it.
        /// </summary>
        public static string RoamingConfigDir
        {
            get
            {
                if (String.IsNullOrEmpty(_strRoamingConfigDir))
                {
                    string strAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                    _strRoamingConfigDir = strAppDataFolder + System.IO.Path.DirectorySeparatorChar + BrandSettings.AppName;
                    DirectoryInfo directoryInfo = null;
                    // When the folder is new, the DirectoryInfo from CreateDirectory is reused for
                    // hiding. A failure in CreateDirectory itself is not caught and propagates to
                    // the caller before anything is cached.
                    if (!Directory.Exists(_strRoamingConfigDir))
                    {
                        directoryInfo = Directory.CreateDirectory(_strRoamingConfigDir);
                    }
                    else
                    {
                        try
                        {
                            directoryInfo = new DirectoryInfo(_strRoamingConfigDir);
                        }
                        catch (Exception)
                        {
                            /// ignore silently or is it fatal later on, when trying to access database ?!
                        }
                    }
                    try
                    {
                        if (null != directoryInfo)
                        {
                            // As in ConfigDir, the full attribute set is replaced, and a failure
                            // here does not stop the path from being cached.
                            directoryInfo.Attributes = FileAttributes.Directory | FileAttributes.Hidden;
                        }
                    }
                    catch (Exception)
                    {
                        // we dont care if hiding directory failed
                    }

                }
                return _strRoamingConfigDir;
            }
        }

        /// <summary>
        /// Resolves the roaming database file and makes sure a usable copy exists. The default is
        /// roaming.db in RoamingConfigDir, the factory value replaces it when the setting is fixed,
        /// and a missing or unhealthy file is rebuilt from the roaming.sql resource. Reading this
        /// property therefore resolves RoamingConfigDir first, which creates and hides that folder
        /// even when a fixed path points elsewhere.
        /// </summary>
        public static string RoamingDatabasePath
        {
            get
            {
                if (String.IsNullOrEmpty(_strRoamingDatabasePath))
                {
                    _strRoamingDatabasePath = "";
                    if (String.IsNullOrEmpty(_strRoamingDatabasePath))
                    {
                        // Example: a RoamingConfigDir of C:\R\Foo gives C:\R\Foo\roaming.db on
                        // Windows.
                        _strRoamingDatabasePath = String.Format("{0}{1}roaming.db", RoamingConfigDir, Path.DirectorySeparatorChar);
                    }

                    if (SettingFactory.isFixed("RoamingDatabasePath"))
                    {
                        // Unlike LocalDatabasePath, which reads the registry value, a fixed
                        // roaming path comes from getByName, with the computed default path passed
                        // as the fallback.
                        _strRoamingDatabasePath = SettingFactory.getByName("RoamingDatabasePath", false, _strRoamingDatabasePath).Value;
                    }

                    // IsDatabaseHealthy runs only for an existing file, because the ||
                    // short-circuits. Either failing condition leads to recreation at the same
                    // path.
                    if (!File.Exists(_strRoamingDatabasePath) || !Utilities.Table.IsDatabaseHealthy(_strRoamingDatabasePath))
                    {
                        // The parent folder is created first because a fixed path may lie outside
                        // RoamingConfigDir. CreateDirectory does nothing when the folder already
                        // exists.
                        Directory.CreateDirectory(Path.GetDirectoryName(_strRoamingDatabasePath));
                        // The creation script path comes from the bundled resources and is echoed
                        // to the console along with the target path. The null-coalescing keeps
                        // WriteLine from printing a null.
                        var roamingsql = IO.Filesystem.Filesystem.Instance.GetFilePathFromResources("roaming.sql");
                        System.Console.WriteLine(roamingsql ?? "");
                        System.Console.WriteLine(_strRoamingDatabasePath ?? "");
                        try
                        {
                            // Builds the database at the target path from the roaming.sql script.
                            // Any exception leads to the logging and rethrow below.
                            Utilities.Table.CreateDatabase(roamingsql, _strRoamingDatabasePath);
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine(String.Format("{0}", ex));
                            // The failure is logged at three levels: a fixed Fatal message, the
                            // exception message as Error, and the stack trace as Info. It is also
                            // written in full to the console.
                            Log.Fatal("Exception during database creation!");
                            Log.Error(ex.Message);
                            Log.Info(ex.StackTrace);
                            // Creation errors are logged and rethrown as ArgumentException with
                            // the original as inner exception. The cached path is cleared, so a
                            // later read runs this block again.
                            _strRoamingDatabasePath = "";
                            throw new ArgumentException("Roaming Database not found", ex);
                        }


                        // A creation call that returns without error but leaves no file also
                        // counts as a failure. The cache is cleared and an ArgumentException
                        // without an inner exception is thrown, so callers see one exception type
                        // for both failure paths.
                        if (!File.Exists(_strRoamingDatabasePath))
                        {
                            Log.Error("Exception during copy! Database was not found in " + _strRoamingDatabasePath);
                            _strRoamingDatabasePath = "";
                            throw new ArgumentException("Roaming database not found");
                        }

                    }
                }
                // Once a path is cached, later reads skip the fixed-setting lookup and the
                // existence and health checks entirely.
                return _strRoamingDatabasePath;
            }
        }

        /// <summary>
        /// Set to true only by LocalDatabasePath after it builds a new local database during this
        /// process. Nothing in this file sets it back to false.
        /// </summary>
        private static bool _createdLocalDB = false;
        /// <summary>
        /// Plain read-write flag with no side effects. Other code can read it to learn that the
        /// local database was freshly created, and can reset it.
        /// </summary>
        public static bool CreatedLocalDatabase
        {
            get { return _createdLocalDB; }
            set { _createdLocalDB = value; }
        }

        /// <summary>
        /// Not cached. On Windows shell.db sits in ConfigDir, so reading it resolves and creates
        /// that folder. On other platforms it sits in a group container folder under HOME named
        /// after the overlay identifier, and the folder is created when absent, with the path
        /// logged at debug level on each read.
        /// </summary>
        public static string ShellDBPath
        {
            get
            {
                if(DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Windows) {
                    return Path.Combine(Settings.ConfigDir, "shell.db");
                }
                // Example: HOME /Users/u and overlay identifier a.b.c give /Users/u/Library/Group
                // Containers/a.b.c.group, and the database path then ends in shell.db inside it.
                string braberiaGroupPath = String.Format( "{0}/Library/Group Containers/{1}", 
                                                        System.Environment.GetEnvironmentVariable("HOME"), 
                                                        String.Format("{0}.group", Utilities.ShellExtensionsControl.GetOverlayIdentiefier()) );
                Log.Debug("Group path: " + braberiaGroupPath);
                // The existence check runs on every read, so a group folder removed while running
                // is created again on the next access.
                if( !System.IO.Directory.Exists(braberiaGroupPath) ) {
                    Log.Debug("Group path does not exist");
                    System.IO.Directory.CreateDirectory(braberiaGroupPath);
                }
                return Path.Combine(braberiaGroupPath, "shell.db");
            }
        }

        /// <summary>
        /// Looks up the resource path of the shell.sql script on every read. No caching is done and
        /// no file is created here.
        /// </summary>
        public static string ShellDBCreateScriptPath
        {
            get
            {
                return IO.Filesystem.Filesystem.Instance.GetFilePathFromResources("shell.sql");
            }
        }

        /// <summary>
        /// Follows the same resolve, check and create sequence as RoamingDatabasePath, for local.db
        /// in ConfigDir with local.sql. The differences: a fixed path comes straight from the
        /// registry value, creation failures are rethrown without the inner exception, and a
        /// successful creation sets CreatedLocalDatabase.
        /// </summary>
        public static string LocalDatabasePath
        {
            get
            {
                if (String.IsNullOrEmpty(_strLocalDatabasePath))
                {
                    _strLocalDatabasePath = "";
                    if (String.IsNullOrEmpty(_strLocalDatabasePath))
                    {
                        // Example: a ConfigDir of C:\L\Foo gives C:\L\Foo\local.db on Windows.
                        _strLocalDatabasePath = String.Format("{0}{1}local.db", ConfigDir, Path.DirectorySeparatorChar);
                    }

                    if (SettingFactory.isFixed("LocalDatabasePath"))
                    {
                        // Replaces the default path outright. No fallback is passed, unlike the
                        // roaming case.
                        _strLocalDatabasePath = SettingFactory.getRegistryValue("LocalDatabasePath");
                    }

                    // A database that exists but fails the health check is also recreated from
                    // local.sql, so CreatedLocalDatabase becomes true in that case too, not only
                    // for a missing file.
                    if (!File.Exists(_strLocalDatabasePath) || !Utilities.Table.IsDatabaseHealthy(_strLocalDatabasePath))
                    {
                        // The parent folder is created up front for the same reason as in the
                        // roaming case, since a registry-fixed path can point anywhere.
                        Directory.CreateDirectory(Path.GetDirectoryName(_strLocalDatabasePath));
                        var localsql = IO.Filesystem.Filesystem.Instance.GetFilePathFromResources("local.sql");
                        try
                        {
                            Utilities.Table.CreateDatabase(localsql, _strLocalDatabasePath);
                        }
                        catch (Exception anyException)
                        {
                            // Only the message and stack trace are logged. The thrown
                            // ArgumentException below does not carry the original exception.
                            Log.Fatal("Exception during database creation!");
                            Log.Error(anyException.Message);
                            Log.Info(anyException.StackTrace);
                            // Clearing the cache before throwing makes the next read retry the
                            // whole resolution, including the registry lookup for a fixed path.
                            _strLocalDatabasePath = "";
                            throw new ArgumentException("Local Database not found");
                        }

                        // This covers a creation call that reports success but produces no file at
                        // the expected path. The cache is cleared so the next read starts over.
                        if (!File.Exists(_strLocalDatabasePath))
                        {
                            Log.Error("Exception during copy! Database was not found in " + _strLocalDatabasePath);
                            _strLocalDatabasePath = "";
                            throw new ArgumentException("Database not found");
                        }
                        // Reached only when a database was created and its file exists. A database
                        // that is already healthy leaves the flag unchanged.
                        CreatedLocalDatabase = true;
                    }
                }
                return _strLocalDatabasePath;
            }
        }
        /// <summary>
        /// Stored as text in the shared store. Blank or unparsable text reads as null instead of
        /// throwing.
        /// </summary>
        public static DateTime? LastClientSettingsUpdateTimeStamp
        {
            get
            {
                // An empty string is passed as the default, so an unset value goes through the
                // blank check below and comes back as null.
                var parseSetting = SettingFactory.getByName("LastClientSettingsUpdateTimeStamp", false, "");
                
                if (String.IsNullOrWhiteSpace(parseSetting.Value))
                {
                    return null;
                }
                try
                {
                    DateTime date;
                    // TryParse uses the current culture. This matches the culture-dependent short
                    // date written by the setter, as long as the culture is the same.
                    if (DateTime.TryParse(parseSetting.Value, out date))
                    {
                        return date;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                // Only the short date is stored, so the time of day is dropped: a value set at
                // 2:30 PM reads back as midnight of the same day, given the same culture.
                if (value.HasValue)
                {
                    SettingFactory.updateByName("LastClientSettingsUpdateTimeStamp", value.Value.ToShortDateString());
                }
                else
                {
                    // Null is stored as an empty string, which the getter maps back to null.
                    SettingFactory.updateByName("LastClientSettingsUpdateTimeStamp", string.Empty);
                }
            }
        }
        private static string _strUpdatesDir;
        /// <summary>
        /// Cached updates folder, taken from SettingFactory with a default in the system temp
        /// folder and created when missing. A stored value is used as given and is not made
        /// absolute, unlike DataDir.
        /// </summary>
        public static string UpdatesDir
        {
            get
            {
                if (string.IsNullOrEmpty(_strUpdatesDir))
                {
                    var defaultValue = Path.GetTempPath() + Path.DirectorySeparatorChar + "Updates";

                    // Whatever the store returns is cached. Later changes to the UpdatesDir
                    // setting are not seen until the process restarts.
                    _strUpdatesDir = SettingFactory.getByName("UpdatesDir", false, defaultValue).Value;
                    
                    // A CreateDirectory failure here is not caught. It propagates to the caller,
                    // and the path stays cached, so the next read returns it without another
                    // attempt.
                    if (!Directory.Exists(_strUpdatesDir))
                    {
                        Directory.CreateDirectory(_strUpdatesDir);
                    }
                }
                return _strUpdatesDir;
            }
        }

        private static string _strArchivesDir;
        /// <summary>
        /// ArchivesDir, HomeDir, LogDir and TempDir read from LocalSettingFactory instead of
        /// SettingFactory, so they are per-device values. Each defaults to a subfolder of
        /// ConfigDir, is cached after the first read and is created if missing.
        /// </summary>
        public static string ArchivesDir
        {
            get
            {
                if (string.IsNullOrEmpty(_strArchivesDir))
                {
                    // Example: a ConfigDir of C:\L\Foo gives the default C:\L\Foo\Archives.
                    var defaultValue = ConfigDir + Path.DirectorySeparatorChar + "Archives";

                    // LocalSettingFactory's getByName takes only a name and a default, unlike the
                    // three-argument SettingFactory form used elsewhere in this class.
                    _strArchivesDir = LocalSettingFactory.getInstance().getByName("ArchivesDir", defaultValue).Value;

                    if (!Directory.Exists(_strArchivesDir))
                    {
                        Directory.CreateDirectory(_strArchivesDir);
                    }
                }
                return _strArchivesDir;
            }
        }
        private static string _strDataDir;

        /// <summary>
        /// Directory to store data files
        /// </summary>
        public static string DataDir
        {
            get
            {
                // Resolution runs in three steps: the DataDir setting (default ConfigDir\Data),
                // then conversion to an absolute path, then creation of the folder.
                if (string.IsNullOrEmpty(_strDataDir))
                {
                    var defaultValue = ConfigDir + Path.DirectorySeparatorChar + "Data";

                    _strDataDir = SettingFactory.getByName("DataDir", false, defaultValue).Value;

                    // A relative setting is resolved by GetFullPath against the process's current
                    // working directory, so Data becomes the current directory joined with Data.
                    // The absolute form is what gets cached.
                    if (!Path.IsPathRooted(_strDataDir))
                    {
                        Log.Debug("Transforming datadir into fullpath " + _strDataDir);
                        _strDataDir = Path.GetFullPath(_strDataDir);
                    }
                    
                    // Unlike the other folder properties, a creation failure here is only logged
                    // at debug level. The path is still cached and returned even if it cannot be
                    // used.
                    try
                    {
                        if (!Directory.Exists(_strDataDir))
                        {
                            Directory.CreateDirectory(_strDataDir);
                        }
                    }
                    catch(Exception e)
                    {
                        Log.Debug(String.Format("Could not use Datadir '{0}' because of exception: {1}", _strDataDir, e));
                        // intentionally do not throw or cleanup in this method !
                    }
                }
                return _strDataDir;
            }
        }

        /// <summary>
        /// Directory to store the DataExplorer downloaded files
        ///    --- default value is {"ConfigDir"}\Home
        /// </summary>
        private static string _strHomeDir;
        /// <summary>
        /// Per-device folder, defaulting to Home under ConfigDir. The stored value is used as given
        /// and is not made absolute like DataDir.
        /// </summary>
        public static string HomeDir
        {
            get
            {
                if (string.IsNullOrEmpty(_strHomeDir))
                {
                    var defaultValue = ConfigDir + Path.DirectorySeparatorChar + "Home";

                    // Read from the local per-device store, so each machine can point it to a
                    // different folder.
                    _strHomeDir = LocalSettingFactory.getInstance().getByName("HomeDir", defaultValue).Value;

                    if (!Directory.Exists(_strHomeDir))
                    {
                        Directory.CreateDirectory(_strHomeDir);
                    }
                }
                return _strHomeDir;
            }
        }
        /// <summary>
        /// Built on every read from LogDir, so it follows LogDir's caching and creates the log
        /// folder on first use. Example: a LogDir of C:\L\Foo\Logs gives C:\L\Foo\Logs\log.txt.
        /// </summary>
        public static string DorneVioLogFile
        {
            get
            {
                return String.Format("{0}{1}log.txt", LogDir, Path.DirectorySeparatorChar);
            }
        }

        /// <summary>
        /// Directory to store Logs
        /// </summary>
        private static string _strLogDir;
        /// <summary>
        /// Per-device log folder, defaulting to Logs under ConfigDir. UnisonLogDir, LogFilePath and
        /// DorneVioLogFile are all derived from it.
        /// </summary>
        public static string LogDir
        {
            get
            {
                if (string.IsNullOrEmpty(_strLogDir))
                {
                    var defaultValue = ConfigDir + Path.DirectorySeparatorChar + "Logs";

                    // The local store's value is cached as is. An empty value would make every
                    // read go back to the store, because the cache check treats empty as
                    // unresolved.
                    _strLogDir = LocalSettingFactory.getInstance().getByName("LogDir", defaultValue).Value;

                    if (!Directory.Exists(_strLogDir))
                    {
                        Directory.CreateDirectory(_strLogDir);
                    }
                }
                return _strLogDir;
            }
        }

        /// <summary>
        /// Returns LogDir itself, so both names point to the same folder and share its caching and
        /// creation.
        /// </summary>
        public static string UnisonLogDir
        {
            get
            {
                return LogDir;
            }
        }

        /// <summary>
        /// Parent folder of the assembly that contains this code, with a trailing separator. It is
        /// recomputed on each read and not cached.
        /// </summary>
        public static string ProgFilesDir
        {
            get
            {
                string dirname = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName;
                return dirname + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// LogDir with a trailing separator, for callers that append file names directly.
        /// </summary>
        public static string LogFilePath
        {
            get
            {
                return LogDir + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Directory to store temporary files
        /// </summary>
        private static string _strTempDir;
        /// <summary>
        /// Unlike the other folder defaults, this one ends with a separator, for example
        /// ConfigDir\Temp\.
        /// </summary>
        public static string TempDir
        {
            get
            {
                if (string.IsNullOrEmpty(_strTempDir))
                {
                    var defaultValue = String.Format("{0}{1}Temp{1}", ConfigDir, Path.DirectorySeparatorChar);

                    _strTempDir = LocalSettingFactory.getInstance().getByName("TempDir", defaultValue).Value;

                    if (!Directory.Exists(_strTempDir))
                    {
                        Directory.CreateDirectory(_strTempDir);
                    }
                }
                return _strTempDir;
            }
        }
        /// <summary>
        /// Returns Unique identifier of local device
        /// </summary>
        public static Guid LocationID
        {
            get
            {
                // The default passed here is a freshly generated GUID. A blank stored value is
                // replaced by a new GUID and written back, so later reads return the same
                // identifier.
                LocalSetting locationIDSetting = LocalSettingFactory.getInstance().getByName("LocationID", Guid.NewGuid().ToString());

                if (string.IsNullOrWhiteSpace(locationIDSetting.Value))
                {
                    locationIDSetting.Value = Guid.NewGuid().ToString();
                    LocalSettingFactory.getInstance().Update(locationIDSetting);
                }

                // new Guid throws FormatException if the stored text is not a valid GUID. It is
                // not caught here.
                return new Guid(locationIDSetting.Value);
            }
        }

        /// <summary>
        /// Returns the Name of the client (default: Computername)
        /// </summary>
        public static string ComputerDescription
        {
            get
            {
                // Falls back to the machine name when no description is stored, and the value is
                // read again on every access.
                return LocalSettingFactory.getInstance().getByName("ComputerDescription", System.Environment.MachineName).Value;
            }
            set
            {
                // Writes to the per-device store. A null value throws NullReferenceException at
                // ToString before anything is stored.
                LocalSettingFactory.getInstance().updateByName("ComputerDescription", value.ToString());
            }
        }

        public static bool AllowFolderSync
        {
            get
            {
                // Boolean settings in this class are stored as the text of bool.ToString and read
                // back through Utilities.Parser.toBool. The third argument is the default passed
                // to the store, FalseString here.
                return Utilities.Parser.toBool(SettingFactory.getByName("AllowFolderSync", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("AllowFolderSync", value.ToString());
            }
        }
        public static bool ForceLegacySync
        {
            get
            {
                // Same boolean pattern as AllowFolderSync, with false as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("ForceLegacySync", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("ForceLegacySync", value.ToString());
            }
        }
        public static bool AutoSolveConflicts
        {
            get
            {
                // Same boolean pattern as AllowFolderSync. The setter stores True or False through
                // bool.ToString.
                return Utilities.Parser.toBool(SettingFactory.getByName("AutoSolveConflicts", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("AutoSolveConflicts", value.ToString());
            }
        }
        public static string BrandingID
        {
            // Comes from branding, not from the settings store, and has no setter. The update and
            // version URL defaults are built from it.
            get { return BrandSettings.BrandingID; }
        }

        /// <summary>
        /// Returns the roaming database version
        /// </summary>
        public static Version RoamingDatabaseVersion
        {
            get
            {
                // Defaults to ClientVersion, so with nothing stored the roaming database counts as
                // matching the running client. Version's constructor throws on malformed text, and
                // that is not caught here.
                return new Version(SettingFactory.getByName("DatabaseVersion", false, ClientVersion.ToString()).Value);
            }
            set
            {
                SettingFactory.updateByName("DatabaseVersion", value.ToString());
            }
        }
        /// <summary>
        /// Returns the local state database version
        /// </summary>
        public static Version LocalDatabaseVersion
        {
            get
            {

                LocalSetting DBVersionS = LocalSettingFactory.getInstance().getByName("DatabaseVersion", ClientVersion.ToString());
                if (string.IsNullOrWhiteSpace(DBVersionS.Value))
                {
                    DBVersionS.Value = new Version(0, 0, 0, 0).ToString();
                    LocalSettingFactory.getInstance().Update(DBVersionS);

                }
                return new Version(DBVersionS.Value);
            }
            set
            {
                // Written to the per-device store, separate from the roaming DatabaseVersion kept
                // by SettingFactory under the same name.
                LocalSettingFactory.getInstance().updateByName("DatabaseVersion", value.ToString());
            }
        }
        /// <summary>
        /// Returns the version of the Client
        /// </summary>
        public static Version ClientVersion
        {
            get
            {
                // Version of the assembly that contains this class, not of the entry assembly.
                // Both database version defaults use it.
                return Assembly.GetExecutingAssembly().GetName().Version;
            }
        }
        public static int ReplicaWatcherBufferSize
        {
            get
            {
                // Value in bytes with a default of 512000. int.Parse throws on non-numeric text
                // and is not caught, and the same holds for the other integer settings below.
                int watcherBufferSize = int.Parse(SettingFactory.getByName("ReplicaWatcherBufferSize", false, "512000").Value);
                // The getter replaces values below 4096 with 512000, so a stored 100 reads as
                // 512000.
                if (watcherBufferSize < 4096)
                {
                    watcherBufferSize = 512000;
                }
                return watcherBufferSize;
            }
            set
            {
                // The setter also replaces 4096 itself: setting 4096 stores 512000, while 4097 is
                // stored unchanged.
                if (value <= 4096)
                {
                    value = 512000;
                }
                SettingFactory.updateByName("ReplicaWatcherBufferSize", value.ToString());
            }
        }
        /// <summary>
        /// Timeout for Webrequests in Milliseconds
        /// </summary>
        public static int WebRequestTimeOut
        {
            get
            {
                // Timeout in milliseconds, with a default of 60000, read fresh on every access.
                return int.Parse(SettingFactory.getByName("WebRequestTimeOut", false, "60000").Value);
            }
            set
            {
                SettingFactory.updateByName("WebRequestTimeOut", value.ToString());
            }
        }

        /// <summary>
        /// Maximum size of the log file (overwrites LogLevel Settings)
        /// </summary>
        public static int MaxLogLength
        {
            get
            {
                // Default 1000. No range check is done on read or write.
                return int.Parse(SettingFactory.getByName("MaxLogLength", false, "1000").Value);
            }
            set
            {
                SettingFactory.updateByName("MaxLogLength", value.ToString());
            }
        }
        /// <summary>
        /// Maximum size of the log file (overwrites LogLevel Settings)
        /// </summary>
        public static int MaxLogSize
        {
            get
            {
                // Default 1000000. No range check is done on read or write.
                return int.Parse(SettingFactory.getByName("MaxLogSize", false, "1000000").Value);
            }
            set
            {
                SettingFactory.updateByName("MaxLogSize", value.ToString());
            }
        }
        /// <summary>
        /// Maximum errors on a single file until it is thrown out of the queue (0 for unlimited retries)
        /// </summary>
        public static int MaxSyncErrorCount
        {
            get
            {
                // Default 10. The value is returned unclamped, so negative stored values come back
                // as they are.
                return int.Parse(SettingFactory.getByName("MaxSyncErrorCount", false, "10").Value);
            }
            set
            {
                SettingFactory.updateByName("MaxSyncErrorCount", value.ToString());
            }
        }
        /// <summary>
        /// Maximum errors on a single file until it is thrown out of the queue (0 for unlimited retries)
        /// </summary>
        public static int MaxFilePathSyncErrorCount
        {
            get
            {
                // Default 3. It is kept separately from MaxSyncErrorCount in its own setting.
                return int.Parse(SettingFactory.getByName("MaxFilePathSyncErrorCount", false, "3").Value);
            }
            set
            {
                SettingFactory.updateByName("MaxFilePathSyncErrorCount", value.ToString());
            }
        }
        /// <summary>
        /// Estimated expiry of sytem created links in days
        /// </summary>
        public static int MaxExpiryDays
        {
            get
            {
                // Default 60 days. No clamping is done on read or write.
                return int.Parse(SettingFactory.getByName("MaxExpiryDays", false, "60").Value);
            }
            set
            {
                SettingFactory.updateByName("MaxExpiryDays", value.ToString());
            }
        }
        /// <summary>
        /// Number of logfile backups to keep
        /// </summary>
        public static int LogBackups
        {
            get
            {
                // Default 9 backups. No range check is done.
                return int.Parse(SettingFactory.getByName("LogBackups", false, "9").Value);
            }
            set
            {
                SettingFactory.updateByName("LogBackups", value.ToString());
            }
        }

        /// <summary>
        /// Hide to systray after succesfull login
        /// </summary>        
        public static bool AutoHide
        {
            get
            {
                // Unlike most flags here, the default passed is true.
                return Utilities.Parser.toBool(SettingFactory.getByName("AutoHide", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("AutoHide", value.ToString());
            }
        }
        /// <summary>
        /// Mimic the acive workspace ( show workspace list or directly the filesystem)
        /// </summary>
        public static bool SingleAccountMode
        {
            get
            {
                // Boolean flag with false as the default. The value is read from the shared store
                // on every access.
                return Utilities.Parser.toBool(SettingFactory.getByName("SingleAccountMode", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("SingleAccountMode", value.ToString());
            }
        }
        /// <summary>
        /// Hide available list of accounts from the Systray Menu
        /// </summary>
        public static bool HideAccountsInMenu
        {
            get
            {
                // Boolean flag with false as the default. The setter stores True or False.
                return Utilities.Parser.toBool(SettingFactory.getByName("HideAccountsInMenu", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("HideAccountsInMenu", value.ToString());
            }
        }
        /// <summary>
        /// Show unsynced Vaults in the Tray Menu
        /// </summary>
        public static bool ShowUnimportedVaults
        {
            get
            {
                // Boolean flag with false as the default. It is read fresh on every access.
                return Utilities.Parser.toBool(SettingFactory.getByName("ShowUnimportedVaults", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("ShowUnimportedVaults", value.ToString());
            }
        }
        /// <summary>
        /// Show the Warning that explains the Where are my files function when a user attempts to close the Data Explorer.
        /// </summary>
        public static bool WarningOnDashboardClose
        {
            get
            {
                // Boolean flag with true as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("WarningOnDashboardClose", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("WarningOnDashboardClose", value.ToString());
            }
        }

        /// <summary>
        /// Mount Drive for All users (needs admin rights and replaces drive selection)
        /// </summary>
        public static bool MountForAllUsers
        {
            get
            {
                // Boolean flag with false as the default. No rights check is made here; only the
                // stored value is returned.
                return Utilities.Parser.toBool(SettingFactory.getByName("MountForAllUsers", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("MountForAllUsers", value.ToString());
            }
        }
        /// <summary>
        /// Main Client website url
        /// </summary>
        public static string MyDorneVioUrl
        {
            get
            {
                // The stored URL text is returned without validation, and the setter stores the
                // value unchanged.
                return SettingFactory.getByName("MyDorneVioUrl", false, "https://mydornevio.example").Value;
            }
            set
            {
                SettingFactory.updateByName("MyDorneVioUrl", value);
            }
        }
        /// <summary>
        /// Terms of Service page url
        /// </summary>
        public static string TermsOfServiceURL
        {
            get
            {
                // Same plain string pattern: the stored text is returned as is, with no format
                // check.
                return SettingFactory.getByName("TermsOfServiceURL", false, "https://www.dornevio.example/terms-policies/#terms-of-service").Value;
            }
            set
            {
                SettingFactory.updateByName("TermsOfServiceURL", value);
            }
        }


        /// <summary>
        /// The host name of the server the client is supposed to register to.
        /// </summary>
        /// <remarks>The server that the client is configured to talk to.</remarks>
        public static string ServerHostname
        {
            get
            {
                // Lookup order is the stored ServerHostname, then the host part of the stored
                // ApiUrl, then the registry value, then the branding default. Each source after
                // the first that yields a non-blank host is saved through SetServerHostname, which
                // also raises ServerHostnameSet, so later reads stop at the first step.
                try
                {
                    string strServerHostname = null;
                    var serverHostnameSetting = SettingFactory.getByName("ServerHostname");
                    if (serverHostnameSetting != null)
                    {
                        // The setting object is checked for null before use. A missing
                        // ServerHostname entry leaves the hostname null and moves on to the ApiUrl
                        // fallback.
                        strServerHostname = serverHostnameSetting.Value;
                    }

                    // fallback to host set in apiurl:
                    if (string.IsNullOrWhiteSpace(strServerHostname))
                    {
                        var apiUrlSetting = SettingFactory.getByName("ApiUrl");
                        if (apiUrlSetting != null)
                        {
                            // Only the Host part of the URI is kept, and the scheme, port and path
                            // are dropped. A relative or malformed ApiUrl throws
                            // UriFormatException, which the catch below turns into a null result.
                            Uri uri = new Uri(apiUrlSetting.Value);
                            strServerHostname = uri.Host;

                            if (!string.IsNullOrWhiteSpace(strServerHostname))
                            {
                                SetServerHostname(strServerHostname);
                            }
                        }
                    }

                    if (string.IsNullOrWhiteSpace(strServerHostname))
                    {
                        // The registry is consulted only when neither the stored hostname nor
                        // ApiUrl produced a non-blank host.
                        strServerHostname = SettingFactory.getRegistryValue("ServerHostname");
                        if (!string.IsNullOrWhiteSpace(strServerHostname))
                        {
                            SetServerHostname(strServerHostname);
                        }
                    }

                    // The branding default is used only when the value is still null. An empty or
                    // whitespace string from an earlier step is returned as it is.
                    if (strServerHostname == null)
                    {
                        strServerHostname = BrandSettings.ServerHostname;
                        if (!string.IsNullOrWhiteSpace(strServerHostname))
                        {
                            SetServerHostname(strServerHostname);
                        }
                    }
                    return strServerHostname;
                }
                catch
                {
                    // Every failure is swallowed, so callers must handle a null hostname.
                    return null;
                }
            }
            set
            {
                // Writes only when no hostname resolves at all. Once any source yields a host,
                // assignments through this setter are ignored, and ForceSetServerHostname is the
                // way to overwrite it. Reading ServerHostname here may itself save a fallback
                // value first.
                if (string.IsNullOrWhiteSpace(ServerHostname))
                {
                    SetServerHostname(value);
                }
            }
        }

        /// <summary>
        /// Blank values are ignored. Otherwise the value is stored and ServerHostnameSet is raised
        /// with typeof(Settings) as the sender, since there is no instance to pass.
        /// </summary>
        private static void SetServerHostname(string serverHostname)
        {
            if (!string.IsNullOrWhiteSpace(serverHostname))
            {
                SettingFactory.updateByName("ServerHostname", serverHostname);
                // The event is raised after the store update, so handlers that read ServerHostname
                // see the new value.
                ServerHostnameSet?.Invoke(typeof(Settings), new EventArgs());
            }
        }
        
        /// <summary>
        /// A static event, so subscribers stay referenced for the life of the process unless they
        /// unsubscribe.
        /// </summary>
        public static event EventHandler ServerHostnameSet;
        

        /// <summary>
        /// Force settin a new hostname (overwrite existing custom branding hostname). Used for switching between sites (e.g. to switch between acceptance and production)
        /// </summary>
        public static void ForceSetServerHostname(string serverHostname)
        {
            // Uses the factory's forceUpdateByName and raises the event unconditionally, with no
            // blank check, unlike SetServerHostname.
            SettingFactory.forceUpdateByName("ServerHostname", serverHostname);
            ServerHostnameSet?.Invoke(typeof(Settings), new EventArgs());
        }
        /// <summary>
        /// Main Client website url
        /// </summary>
        public static string HomePageUrl
        {
            get
            {
                // Passes true as the second argument, like most of the FAQ and help URLs below.
                // The string default is returned when nothing is stored.
                return SettingFactory.getByName("HomePageUrl", true, "http://www.dornevio.example").Value;
            }
            set
            {
                SettingFactory.updateByName("HomePageUrl", value);
            }
        }

        private const string CONTROLLER = "ctrller";
        private const string STORAGE = "storage";

        public static string ControllerApiUrl
        {
            get
            {
                // Fills ApiUrlFormat with the resolved hostname and the controller path segment.
                // Every read resolves ServerHostname again, and a null hostname leaves the host
                // slot empty.
                return String.Format(ApiUrlFormat, ServerHostname, CONTROLLER);
            }
        }

        public static string StorageApiUrl
        {
            get
            {
                // Same construction as ControllerApiUrl with the storage segment, and it also
                // resolves the hostname on each read.
                return String.Format(ApiUrlFormat, ServerHostname, STORAGE);
            }
        }


        /// <summary>
        /// Base url for account info, storage info, ...
        /// </summary>
        public static string ApiUrlFormat
        {
            get
            {
                // Placeholder 0 takes the host and placeholder 1 the service path segment.
                return "https://{0}/{1}/api.php";
            }
        }

        public static string ClientOperatingSystem
        {
            get
            {
                // Any platform other than Windows is reported as macosx. The value feeds the
                // update and version URL defaults below.
                if (DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Windows){
                    return "mswin";
                }
                else
                {
                    return "macosx";
                }
            }
        }

        /// <summary>
        /// URL to open when the client detects an invalid RemotePath
        /// </summary>
        public static string ErrorCreatingDirectoryFAQUrl
        {
            get
            {
                // Help URL with a fixed default. The setter stores the value unchanged, with no
                // check.
                return SettingFactory.getByName("ErrorCreatingDirectoryFAQUrl", true, "http://support.dornevio.example/synchronizer_path255").Value;
            }
            set
            {
                SettingFactory.updateByName("ErrorCreatingDirectoryFAQUrl", value);
            }
        }
        /// <summary>
        /// URL to open when the client detects an too long filename on the local machine
        /// </summary>
        public static string LocalFileNameTooLongFAQUrl
        {
            get
            {
                // Help URL with a fixed default. The stored text is returned as is.
                return SettingFactory.getByName("LocalFileNameTooLongFAQUrl", true, "http://support.dornevio.example/localfilename_too_long").Value;
            }
            set
            {
                SettingFactory.updateByName("LocalFileNameTooLongFAQUrl", value);
            }
        }
        /// <summary>
        /// URL to open when the quota is exceeded
        /// </summary>
        public static string QuotaExceededFAQUrl
        {
            get
            {
                // Help URL with a fixed default, read from the store on every access.
                return SettingFactory.getByName("QuotaExceededFAQUrl", true, "http://support.dornevio.example/quota_exceeded").Value;
            }
            set
            {
                SettingFactory.updateByName("QuotaExceededFAQUrl", value);
            }
        }
        /// <summary>
        /// URL to open when an action is required
        /// </summary>
        public static string ActionRequiredFAQUrl
        {
            get
            {
                // Help URL with a fixed default. No format check is done.
                return SettingFactory.getByName("ActionRequiredFAQUrl", true, "http://support.dornevio.example/action_required").Value;
            }
            set
            {
                SettingFactory.updateByName("ActionRequiredFAQUrl", value);
            }
        }
        /// <summary>
        /// URL of the what's new page
        /// </summary>
        public static string WhatsNewURL
        {
            get
            {
                // The stored text is returned unchanged, and the setter accepts any string.
                return SettingFactory.getByName("WhatsNewURL", true, "http://support.dornevio.example/whatisnew").Value;
            }
            set
            {
                SettingFactory.updateByName("WhatsNewURL", value);
            }
        }
        /// <summary>
        /// URL to open when the client detects duplicate file names
        /// </summary>
        public static string DuplicateFileNamesFAQUrl
        {
            get
            {
                // Help URL with a fixed default. The stored text is returned as is.
                return SettingFactory.getByName("DuplicateFileNamesFAQUrl", true, "http://support.dornevio.example/duplicatefilenames").Value;
            }
            set
            {
                SettingFactory.updateByName("DuplicateFileNamesFAQUrl", value);
            }
        }
        /// <summary>
        /// URL to open when the client detects invalid characters
        /// </summary>
        public static string InvalidCharactersFAQUrl
        {
            get
            {
                // Help URL with a fixed default, read from the store on every access.
                return SettingFactory.getByName("InvalidCharactersFAQUrl", true, "http://support.dornevio.example/invalidcharacters").Value;
            }
            set
            {
                SettingFactory.updateByName("InvalidCharactersFAQUrl", value);
            }
        }
        /// <summary>
        /// URL to open when the client is out of space
        /// </summary>
        public static string LocalDiskSpaceWarningFAQUrl
        {
            get
            {
                // Help URL with a fixed default. The setter stores the value unchanged.
                return SettingFactory.getByName("LocalDiskSpaceWarningFAQUrl", true, "http://support.dornevio.example/LocalDiskSpaceWarningFAQ").Value;
            }
            set
            {
                SettingFactory.updateByName("LocalDiskSpaceWarningFAQUrl", value);
            }
        }
        /// <summary>
        /// URL to open when the client detects a too long path
        /// </summary>
        public static string PathTooLongFAQUrl
        {
            get
            {
                // Help URL with a fixed default. The stored text is returned without validation.
                return SettingFactory.getByName("PathTooLongFAQUrl", true, "http://support.dornevio.example/pathtoolong").Value;
            }
            set
            {
                SettingFactory.updateByName("PathTooLongFAQUrl", value);
            }
        }
        /// <summary>
        /// URL to open when the client detects conflicts
        /// </summary>
        public static string ConflictFAQUrl
        {
            get
            {
                // Help URL with a fixed default, read from the store on every access.
                return SettingFactory.getByName("ConflictFAQUrl", true, "http://support.dornevio.example/conflicts").Value;
            }
            set
            {
                SettingFactory.updateByName("ConflictFAQUrl", value);
            }
        }
        /// <summary>
        /// URL to open when deleting a workspace
        /// </summary>
        public static string DeleteWorkspaceFAQUrl
        {
            get
            {
                // Help URL with a fixed default. The setter accepts any string.
                return SettingFactory.getByName("DeleteWorkspaceFAQUrl", true, "http://support.dornevio.example/delete_fileserver").Value;
            }
            set
            {
                SettingFactory.updateByName("DeleteWorkspaceFAQUrl", value);
            }
        }
        /// <summary>
        /// URL to open for confirming the email address
        /// </summary>
        public static string ConfirmEmailAddressFAQUrl
        {
            get
            {
                // Help URL with a fixed default. The stored text is returned as is.
                return SettingFactory.getByName("ConfirmEmailAddressFAQUrl", true, "http://support.dornevio.example/confirm_emailaddress").Value;
            }
            set
            {
                SettingFactory.updateByName("ConfirmEmailAddressFAQUrl", value);
            }
        }
        /// <summary>
        /// Url of the forgot password page
        /// </summary>
        public static string ForgotPasswordUrl
        {
            get
            {
                // Passes false as the second argument, unlike the help URLs above. The stored text
                // is returned unchanged.
                return SettingFactory.getByName("ForgotPasswordUrl", false, "https://secure.dornevio.example/my/forgotpassword").Value;
            }
            set
            {
                SettingFactory.updateByName("ForgotPasswordUrl", value);
            }
        }
        /// <summary>
        /// Url to share a fileserver with an external client
        /// </summary>
        public static string ShareWithClientUrl
        {
            get
            {
                // The default contains a {0} placeholder that this class does not fill. The URL is
                // returned unformatted for the caller to complete.
                return SettingFactory.getByName("ShareWithClientUrl", false, "http://fileservers.intranet.example/file_servers/{0}/edit").Value;
            }
            set
            {
                SettingFactory.updateByName("ShareWithClientUrl", value);
            }
        }
        /// <summary>
        /// Url to manage the external client access of a fileserver
        /// </summary>
        public static string ManageExternalClientAccessUrl
        {
            get
            {
                // Also returned with an unfilled {0} placeholder in the default.
                return SettingFactory.getByName("ManageExternalClientAccessUrl", false, "http://fileservers.intranet.example/file_servers/{0}").Value;
            }
            set
            {
                SettingFactory.updateByName("ManageExternalClientAccessUrl", value);
            }
        }
        /// <summary>
        /// URL of the locking FAQ
        /// </summary>
        public static string LockingFAQUrl
        {
            get
            {
                // Passes false as the second argument, unlike most FAQ URLs. The stored text is
                // returned unchanged.
                return SettingFactory.getByName("LockingFAQUrl", false, "http://support.dornevio.example/LockingFAQUrl").Value;
            }
            set
            {
                SettingFactory.updateByName("LockingFAQUrl", value);
            }
        }
        /// <summary>
        /// Enable Windows Explorer Shotcuts on webdav drives
        /// </summary>
        public static bool ShortcutsEnabled
        {
            get
            {
                // Boolean flag with true as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("ShortcutsEnabled", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("ShortcutsEnabled", value.ToString());
            }
        }
        /// <summary>
        /// Url for the Customer Support Site
        /// </summary>
        public static string CustomerSupportUrl
        {
            get
            {
                // Also serves as the default for ActivateMessageQueueFAQUrl, so changing this
                // value changes that one too when it is not stored separately.
                return SettingFactory.getByName("CustomerSupportUrl", true, "http://support.dornevio.example/").Value;
            }
            set
            {
                SettingFactory.updateByName("CustomerSupportUrl", value);
            }
        }
        /// <summary>
        /// Url for the Getting Started Guide
        /// </summary>
        public static string GettingStartedGuideUrl
        {
            get
            {
                // Help URL with a fixed default. The setter stores the value unchanged.
                return SettingFactory.getByName("GettingStartedGuideUrl", true, "http://www.dornevio.example/index.php?id=gettingstarted").Value;
            }
            set
            {
                SettingFactory.updateByName("GettingStartedGuideUrl", value);
            }
        }
        /// <summary>
        /// Url for the web help
        /// </summary>
        public static string WebHelpUrl
        {
            get
            {
                // Help URL with a fixed default, read from the store on every access.
                return SettingFactory.getByName("WebHelpUrl", true, "http://www.dornevio.example/webhelp/").Value;
            }
            set
            {
                SettingFactory.updateByName("WebHelpUrl", value);
            }
        }
        /// <summary>
        /// URL to open when a drive cannot be mounted
        /// </summary>
        public static string UnableToMountFAQUrl
        {
            get
            {
                // Help URL with a fixed default. The stored text is returned as is.
                return SettingFactory.getByName("UnableToMountFAQUrl", true, "http://support.dornevio.example/unabletomount").Value;
            }
            set
            {
                SettingFactory.updateByName("UnableToMountFAQUrl", value);
            }
        }
        /// <summary>
        /// Number of Maximum paths to sync on a workspace together with disabling the file-level bi-directional sync.
        /// </summary>
        public static int PathSyncMaximumPaths
        {
            get
            {
                // Default 50. The value is read as an int with no lower or upper bound.
                return int.Parse(SettingFactory.getByName("PathSyncMaximumPaths", false, 50.ToString()).Value);
            }
            set
            {
                SettingFactory.updateByName("PathSyncMaximumPaths", value.ToString());
            }
        }
        /// <summary>
        /// Don't throw away Unison profiles after a successfull sync
        /// </summary>        
        public static bool KeepUnisonProfiles
        {
            get
            {
                // Boolean flag with false as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("KeepUnisonProfiles", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("KeepUnisonProfiles", value.ToString());
            }
        }
        /// <summary>
        /// Is the Client currently running!
        /// </summary>
        public static bool Running
        {
            get
            {
                // Kept in the shared settings store rather than in memory, so the stored flag
                // stays as last written across restarts until something rewrites it.
                return Utilities.Parser.toBool(SettingFactory.getByName("Running", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("Running", value.ToString());
            }
        }
        /// <summary>
        /// Always perform a full sync
        /// </summary>
        public static bool AllwaysFullSync
        {
            get
            {
                // Boolean flag with false as the default. The store key matches the property name.
                return Utilities.Parser.toBool(SettingFactory.getByName("AllwaysFullSync", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("AllwaysFullSync", value.ToString());
            }
        }

        /// <summary>
        /// .icns file to use for teaming prompt
        /// </summary>
        public static string TeamIconMac
        {
            get
            {
                // Stored under the key TeamIconIcns, not TeamIconMac. The relative default path is
                // resolved against the process's current directory by whatever opens it.
                return SettingFactory.getByName("TeamIconIcns", false, "./Team.icns").Value;
            }
            set
            {
                SettingFactory.updateByName("TeamIconIcns", value.ToString());
            }
        }

        /// <summary>
        /// .ico file to use for teaming prompt
        /// </summary>
        public static string TeamIconWin
        {
            get
            {
                // Relative default path. The stored text is returned unchanged.
                return SettingFactory.getByName("TeamIconWin", false, "./Team.ico").Value;
            }
            set
            {
                SettingFactory.updateByName("TeamIconWin", value.ToString());
            }
        }

        /// <summary>
        /// Should downloaded files be scanned for virus threats on the Client?
        /// </summary>        
        public static bool UseServerSideVirusScanning
        {
            get
            {
                // Boolean flag with false as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("UseServerSideVirusScanning", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("UseServerSideVirusScanning", value.ToString());
            }
        }

        /// <summary>
        /// Should Unison's synchronous execution of sync handlers be used?
        /// </summary>        
        public static bool ExecuteSyncHandlersAsync
        {
            get
            {
                // Boolean flag with true as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("ExecuteSyncHandlersAsync", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("ExecuteSyncHandlersAsync", value.ToString());
            }
        }

        /// <summary>
        /// User interface language. 
        /// </summary>
        /// Language codes for tested languages: en-US, de-DE, es-ES, fr, it-IT, nl-NL, pt-BR, ru, vi-VN, zh-CN, ar-EG, ja-JP
        public static string Language
        {
            get
            {
                // The cache field strLanguage starts empty, so the first read resolves the
                // language. After that, or after any assignment, the cached value is returned
                // without consulting the store or the registry.
                if (!String.IsNullOrEmpty(strLanguage))
                {
                    return strLanguage;
                }
                else
                {
                    string strLanguageTemp = null;
                    if (DaldeNor.CurrentEnvironment.Platform == OSPlatform.Windows)
                    {
                        // On Windows the stored setting is consulted first, then the per-user
                        // registry value. Elsewhere only the BRABERIA_LANGUAGE environment variable is
                        // used.
                        strLanguageTemp = SettingFactory.getByName("Language", false, string.Empty).Value;

                        if (string.IsNullOrEmpty(strLanguageTemp))
                        {
                            try
                            {
                                // OpenSubKey returns null when the key is absent, which leaves the
                                // value null. The key name uses the display name with the
                                // character of code 160 replaced by a plain space. A value that is
                                // not a string makes the cast throw, and the catch turns that into
                                // null.
                                RegistryKey key = Registry.CurrentUser.OpenSubKey(string.Format("Software\\{0}", BrandSettings.AppDisplayName.Replace(System.Convert.ToChar(160), ' ')));
                                if (key != null)
                                {
                                    strLanguageTemp = (string)key.GetValue("Language");
                                }

                            }
                            catch (Exception)
                            {
                                strLanguageTemp = null;
                            }
                        }

                    }
                    else
                    {
                        // On other platforms the stored Language setting is not read at all. Only
                        // the environment variable is used.
                        strLanguageTemp = System.Environment.GetEnvironmentVariable("BRABERIA_LANGUAGE");
                    }

                    // If every source is empty, the result is en-US.
                    if (String.IsNullOrEmpty(strLanguageTemp))
                    {
                        strLanguageTemp = "en-US";
                    }

                    // Assigning through the property caches the value and also writes it to the
                    // settings store and, on Windows, to the registry. So the first read saves
                    // whatever was resolved, including the en-US fallback.
                    Language = strLanguageTemp;

                    return strLanguageTemp;
                }
            }
            set
            {
                // value.ToString() throws for null before anything is written. The cache is
                // updated before the store, so a store failure leaves the new value cached anyway.
                strLanguage = value.ToString();
                SettingFactory.updateByName("Language", value.ToString());


                if (DaldeNor.CurrentEnvironment.Platform == OSPlatform.Windows)
                {
                    try
                    {
                        // The key is opened writable. If it does not exist, nothing is created, so
                        // the registry copy is updated only for an existing key, and any failure
                        // is ignored.
                        RegistryKey key = Registry.CurrentUser.OpenSubKey(string.Format("Software\\{0}", BrandSettings.AppDisplayName.Replace(System.Convert.ToChar(160), ' ')), true);
                        if (key != null)
                        {
                            key.SetValue("Language", value);
                        }

                    }
                    catch (Exception)
                    {
                    }
                }


            }
        }

        /// <summary>
        /// Should the client auto-update?
        /// </summary>
        public static bool CheckForUpdates
        {
            get
            {
                // Boolean flag with true as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("CheckForUpdates", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("CheckForUpdates", value.ToString());
            }
        }
        public static string AutoUpdateUrl
        {
            get
            {
                // The default is built on each read from ServerHostname, BrandingID and
                // ClientOperatingSystem, with an https scheme and a Client/Download path. Building
                // it runs the hostname lookup, with its possible writes, even when a stored URL
                // exists.
                return SettingFactory.getByName("AutoUpdateUrl", false, "https://" + ServerHostname + @"/api/controller/Client/Download/" + BrandingID + "/" + ClientOperatingSystem).Value;
            }
            set
            {
                SettingFactory.updateByName("AutoUpdateUrl", value);
            }
        }
        public static string RemoteVersionUrl
        {
            get
            {
                // Same construction as AutoUpdateUrl, with Client/Version in place of
                // Client/Download.
                return SettingFactory.getByName("RemoteVersionUrl", false, "https://" + ServerHostname + @"/api/controller/Client/Version/" + BrandingID + "/" + ClientOperatingSystem).Value;
            }
            set
            {
                SettingFactory.updateByName("RemoteVersionUrl", value);
            }
        }
        public static string DefaultPipeUrl
        {
            get
            {
                // The default ends with an open query parameter, so callers append the task value
                // to the returned text.
                return SettingFactory.getByName("DefaultPipeUrl", false, "https://secure.dornevio.example/ctrller/index.php?TaskNavigator::Task=").Value;
            }
            set
            {
                SettingFactory.updateByName("DefaultPipeUrl", value);
            }
        }
        /// <summary>
        /// Interval between server polls in milliseconds
        /// </summary>
        public static int PollInterval
        {
            get
            {
                // Value in milliseconds with a default of 300000. Reads below 60000 become 60000.
                int intPollInterval = int.Parse(SettingFactory.getByName("PollInterval", false, "300000").Value);
                if (intPollInterval < 60000)
                {
                    intPollInterval = 60000;
                }
                return intPollInterval;
            }
            set
            {
                // The setter stores 60000 for any value up to and including 60000, so 30000 is
                // stored as 60000.
                if (value <= 60000)
                {
                    value = 60000;
                }
                SettingFactory.updateByName("PollInterval", value.ToString());
            }
        }
        /// <summary>
        /// Interval between server polls in minutes
        /// </summary>
        public static int PollIntervalInMinutes
        {
            get
            {
                // Integer division truncates, so a stored 90000 reads as 1 minute.
                return PollInterval / 60000;
            }
            set
            {
                // Goes through the PollInterval setter, so 0 or negative minutes end up as the
                // 60000 minimum. Values above 35791 minutes exceed the int range when multiplied.
                PollInterval = value * 60000;
            }
        }
        /// <summary>
        /// Default interval (minutes) between automatic sync tasks.
        /// </summary>
        public static int DefaultAutoSyncInterval
        {
            get
            {
                // Default 5. No clamping is done on read or write.
                return int.Parse(SettingFactory.getByName("DefaultAutoSyncInterval", false, 5.ToString()).Value);
            }
            set
            {
                SettingFactory.updateByName("DefaultAutoSyncInterval", value.ToString());
            }
        }
        /// <summary>
        /// Client Logs upload url
        /// </summary>
        public static string SecureLogUrl
        {
            get
            {
                // Plain string setting. The stored text is returned unchanged.
                return SettingFactory.getByName("SecureLogUrl", false, "https://secure.dornevio.example/log/dashboardlogs").Value;
            }
            set
            {
                SettingFactory.updateByName("SecureLogUrl", value);
            }
        }
        /// <summary>
        /// URL for the upgrade options in the account section of data explorer
        /// </summary>
        public static string BuyWorkspaceUrl
        {
            get
            {
                // The stored value may carry HTML-escaped ampersands, and each &amp; is turned
                // back into & on read. The setter stores its text unchanged, and the default is
                // empty.
                return SettingFactory.getByName("BuyWorkspaceUrl", false, "").Value.Replace("&amp;", "&");
            }
            set
            {
                SettingFactory.updateByName("BuyWorkspaceUrl", value);
            }


        }
        /// <summary>
        /// Show "Create a new account" in the login screen
        /// </summary>
        public static bool EnableAccountCreation
        {
            get
            {
                // Boolean flag with true as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("EnableAccountCreation", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("EnableAccountCreation", value.ToString());
            }
        }
        /// <summary>
        /// Show "+ Workspace" in the Taskbar handler
        /// </summary>
        public static bool EnableWorkspaceCreation
        {
            get
            {
                // Drive-mapping policy can force this to false regardless of the stored value. The
                // setter still stores what it is given.
                if (DriveMappingBlocksFileserverOperations) { return false; }

                return Utilities.Parser.toBool(SettingFactory.getByName("EnableWorkspaceCreation", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("EnableWorkspaceCreation", value.ToString());
            }
        }
        /// <summary>
        /// Show "New external Email2Fileserver" popup on creating new external email2folder
        /// </summary>
        public static bool EnableNewFileserverPopup
        {
            get
            {
                // Also read by DriveMappingBlocksFileserverOperations, so setting it to false can
                // switch off workspace creation and fileserver removal when drive mappings exist.
                return Utilities.Parser.toBool(SettingFactory.getByName("EnableNewFileserverPopup", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("EnableNewFileserverPopup", value.ToString());
            }
        }

        /// <summary>
        /// Hide Email2Folder settings
        /// </summary>
        public static bool HideEmail2FolderSettings
        {
            get
            {
                // Boolean flag with false as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("HideEmail2FolderSettings", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("HideEmail2FolderSettings", value.ToString());
            }
        }

        /// <summary>
        /// Hide Invite Settings
        /// </summary>
        public static bool HideAllowInviteSettings
        {
            get
            {
                // Boolean flag with false as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("HideAllowInviteSettings", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("HideAllowInviteSettings", value.ToString());
            }
        }

        /// <summary>
        /// Hide batch upload settings
        /// </summary>
        public static bool HideAllowWidgetSettings
        {
            get
            {
                // Boolean flag with false as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("HideAllowWidgetSettings", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("HideAllowWidgetSettings", value.ToString());
            }
        }

        /// <summary>
        /// Hide Purchase buttons/menu items
        /// </summary>
        public static bool HidePurchase
        {
            get
            {
                // Boolean flag with false as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("HidePurchase", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("HidePurchase", value.ToString());
            }
        }

        /// <summary>
        /// Show "Delete" option for fileservers in the Data Explorer
        /// </summary>
        public static bool EnableFileserverRemoval
        {
            get
            {
                // Same policy gate as EnableWorkspaceCreation. The stored value is read only when
                // drive mappings do not block the operation.
                if (DriveMappingBlocksFileserverOperations) { return false; }
                return Utilities.Parser.toBool(SettingFactory.getByName("EnableFileserverRemoval", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("EnableFileserverRemoval", value.ToString());
            }
        }
        /// <summary>
        /// Show "Share with External Client" option for fileservers in the Data Explorer
        /// </summary>
        public static bool EnableShareWithClient
        {
            get
            {
                // Boolean flag with false as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("EnableShareWithClient", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("EnableShareWithClient", value.ToString());
            }
        }
        /// <summary>
        /// Show "Manage External Client Access" option for fileservers in the Data Explorer
        /// </summary>
        public static bool EnableManageExternalClientAccess
        {
            get
            {
                // Boolean flag with false as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("EnableManageExternalClientAccess", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("EnableManageExternalClientAccess", value.ToString());
            }
        }
        /// <summary>
        /// Show "Rename" option for workspaces in the Data Explorer
        /// </summary>
        public static bool EnableWorkspaceRename
        {
            get
            {
                // Boolean flag with true as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("EnableWorkspaceRename", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("EnableWorkspaceRename", value.ToString());
            }
        }
        /// <summary>
        /// Force expiry for any type of sharing a file
        /// </summary>
        public static bool ForcePrideRiaExpiry
        {
            get
            {
                // Boolean flag with false as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("ForcePrideRiaExpiry", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("ForcePrideRiaExpiry", value.ToString());
            }
        }
        /// <summary>
        /// Force expiry for any type of sharing a folder
        /// </summary>
        public static bool ForceFolderLinkExpiry
        {
            get
            {
                // Boolean flag with false as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("ForceFolderLinkExpiry", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("ForceFolderLinkExpiry", value.ToString());
            }
        }
        /// <summary>
        /// Is a trial applicable
        /// </summary>
        public static bool TrialApplicable
        {
            get
            {
                // Boolean flag with true as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("TrialApplicable", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("TrialApplicable", value.ToString());
            }
        }
        /// <summary>
        /// Default import option when users try importing a virtual
        /// </summary>
        public static Client.Workspace.Enums.VirtualDriveImportOptions DefaultMacVirtualDriveType
        {
            get
            {
                try
                {
                    var v = SettingFactory.getByName("DefaultMacVirtualDriveType", false, Client.Workspace.Enums.VirtualDriveImportOptions.SafetySync.ToString());
                    
                    // Enum.Parse is case-sensitive and throws on unknown names. The catch returns
                    // SafetySync, the same value as the default, so a bad stored value never
                    // reaches the caller.
                    return (Client.Workspace.Enums.VirtualDriveImportOptions)Enum.Parse(typeof(Client.Workspace.Enums.VirtualDriveImportOptions), v.Value);
                }
                catch (Exception)
                {
                    return Client.Workspace.Enums.VirtualDriveImportOptions.SafetySync;
                }

            }
            set
            {
                SettingFactory.updateByName("DefaultMacVirtualDriveType", value.ToString());
            }
        }

        /// <summary>
        /// Default import option when users try importing a virtual
        /// </summary>
        public static Client.Workspace.Enums.VirtualDriveImportOptions DefaultWindowsVirtualDriveType
        {
            get
            {
                try
                {
                    var v = SettingFactory.getByName("DefaultWindowsVirtualDriveType", false, Client.Workspace.Enums.VirtualDriveImportOptions.WindowsOnDemandFilesystem.ToString());
                    // Same pattern as the Mac variant, with WindowsOnDemandFilesystem as both the
                    // default and the fallback.
                    return (Client.Workspace.Enums.VirtualDriveImportOptions)Enum.Parse(typeof(Client.Workspace.Enums.VirtualDriveImportOptions), v.Value);
                }
                catch (Exception)
                {
                    return Client.Workspace.Enums.VirtualDriveImportOptions.WindowsOnDemandFilesystem;
                }

            }
            set
            {
                SettingFactory.updateByName("DefaultWindowsVirtualDriveType", value.ToString());
            }
        }

        /// <summary>
        /// Allow users to import as Web Drives
        /// </summary>
        public static bool AllowImportAsWebDrive
        {
            get
            {
                // Boolean flag with true as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("AllowImportAsWebDrive", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("AllowImportAsWebDrive", value.ToString());
            }
        }
        /// <summary>
        /// Enable cache proxies for the SOL-FS drive - may cause large uploads to fail
        /// </summary>
        public static bool CacheProxies
        {
            get
            {
                // Boolean flag with true as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("CacheProxies", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("CacheProxies", value.ToString());
            }
        }
        public static string WebDAVUrl
        {
            get
            {
                return SettingFactory.getByName("WebDAVUrl", false, "https://webdav.dornevio.example").Value;
            }
            set
            {
                // Null or empty assignments are ignored, which keeps the previous URL.
                if (!String.IsNullOrEmpty(value))
                {
                    SettingFactory.updateByName("WebDAVUrl", value);
                }
            }
        }
        /// <summary>
        /// Show "Invite Guests" in the Quick Actions section of the Data Explorer
        /// </summary>
        public static bool AllowInviteGuests
        {
            get
            {
                return Utilities.Parser.toBool(SettingFactory.getByName("AllowInviteGuests", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("AllowInviteGuests", value.ToString());
            }
        }
        /// <summary>
        /// Used to store the method used to authenticate the user if they use a Proxy 
        /// </summary>
        public static Utilities.ProxyAuthMethod ProxyAuthMethod
        {
            get
            {
                var v = SettingFactory.getByName("ProxyAuthMethod", false, Utilities.ProxyAuthMethod.Detect.ToString());
                // Unlike the virtual drive type getters, there is no catch. An unknown stored name
                // makes Enum.Parse throw ArgumentException to the caller.
                return (Utilities.ProxyAuthMethod)Enum.Parse(typeof(Utilities.ProxyAuthMethod), v.Value);
            }
            set
            {
                SettingFactory.updateByName("ProxyAuthMethod", value.ToString());
            }
        }
        /// <summary>
        /// Used to store the proxy type detected when the authentication method detected or manually set is proxy auth.
        /// </summary>
        public static ProxyType ProxyType
        {
            get
            {
                var v = SettingFactory.getByName("ProxyType", false, ProxyType.AutoDetect.ToString());
                // Same as ProxyAuthMethod: AutoDetect is the default, and an unknown stored name
                // throws.
                return (ProxyType)Enum.Parse(typeof(ProxyType), v.Value);
            }
            set
            {
                SettingFactory.updateByName("ProxyType", value.ToString());
            }
        }

        /// <summary>
        /// Used to store the proxy host detected when the authentication method detected or manually set is proxy auth.
        /// </summary>
        public static string ProxyHost
        {
            get
            {
                // The default is empty, and the setter stores the value unchanged.
                return SettingFactory.getByName("ProxyHost", false, string.Empty).Value;
            }
            set
            {
                SettingFactory.updateByName("ProxyHost", value);
            }
        }
        /// <summary>
        /// Used to store username for proxy authentication if authentication method is set to manual
        /// </summary>
        public static string ProxyUsername
        {
            get
            {
                // The default is empty. Stored in plain text, unlike ProxyPassword.
                return SettingFactory.getByName("ProxyUsername", false, string.Empty).Value;
            }
            set
            {
                SettingFactory.updateByName("ProxyUsername", value);
            }
        }

        /// <summary>
        /// Used to store the password for proxy authentication if authentication method is set to manual
        /// </summary>
        public static string ProxyPassword
        {
            get
            {
                try
                {
                    // The stored text is encrypted with an OS credential. If decryption fails, the
                    // stored password is reset to an encrypted empty string through the setter,
                    // and empty is returned.
                    return Utilities.Crypter.decryptWithOSCredential(SettingFactory.getByName("ProxyPassword", false, string.Empty).Value);
                }
                catch (Exception)
                {
                    ProxyPassword = string.Empty;
                    return string.Empty;
                }
            }
            set
            {
                try
                {
                    // Null is turned into empty so encryption always gets a string. If encryption
                    // throws, the previous stored value is kept and nothing is reported.
                    if (value == null)
                    {
                        value = string.Empty;
                    }
                    SettingFactory.updateByName("ProxyPassword", Utilities.Crypter.encryptWithOSCredential(value));
                }
                catch (Exception)
                {
                    // could not encrypt proxy password
                }
            }
        }

        

        /// <summary>
        /// Used to store the proxy port detected when the authentication method detected or manually set is proxy auth.
        /// </summary>
        public static int ProxyPort
        {
            get
            {
                // Default 8080. Non-numeric text throws.
                return int.Parse(SettingFactory.getByName("ProxyPort", false, 8080.ToString()).Value);
            }
            set
            {
                SettingFactory.updateByName("ProxyPort", value.ToString());
            }
        }

        /// <summary>
        /// Used to store the autodection setting for the proxy - used specifically to when the "Windows proxy autodection fails" issue comes up (MAC-websense setups)
        /// </summary>
        public static bool ProxyAutodetection
        {
            get
            {
                // The store key is ProxyAutodection, which differs from the property name.
                // Renaming it would cut the property off from values already stored.
                return Utilities.Parser.toBool(SettingFactory.getByName("ProxyAutodection", false, bool.FalseString).Value);
            }
            set
            {
                SettingFactory.updateByName("ProxyAutodection", value.ToString());
            }
        }

        /// <summary>
        /// Allow the importing of fileservers
        /// </summary>
        public static bool AllowImporting
        {
            get
            {
                // Boolean flag with true as the default. Also read by
                // DriveMappingBlocksFileserverOperations.
                return Utilities.Parser.toBool(SettingFactory.getByName("AllowImporting", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("AllowImporting", value.ToString());
            }
        }

        /// <summary>
        /// Returns a List of Drive Mappings
        /// </summary>
        public static Dictionary<string, List<string>> DriveMappings
        {
            get
            {
                // Built fresh on every read with no caching, so each call, including each
                // DriveMappingBlocksFileserverOperations check, reads the registry. Non-Windows
                // platforms always get an empty dictionary.
                Dictionary<string, List<string>> dicDriveMappings = new Dictionary<string, List<string>>();

                if (DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Windows)
                {

                    try
                    {
                        // The policy key is looked up per user first, then machine-wide. A user
                        // key that exists wins as a whole, and the two are not merged.
                        RegistryKey key = Registry.CurrentUser.OpenSubKey(string.Format(@"Software\Policies\{0}\DriveMappings", BrandSettings.PolicyRegPath));
                        if (key == null)
                        {
                            key = Registry.LocalMachine.OpenSubKey(string.Format(@"Software\Policies\{0}\DriveMappings", BrandSettings.PolicyRegPath));
                        }

                        // The alternative policy path is used only for this exact app name, and
                        // only when neither branded key exists.
                        if (BrandSettings.AppName == "braberia HyperDrive" && key == null)
                        {
                            // We are on hyperdrive, but application is not yet rebranded
                            key = Registry.CurrentUser.OpenSubKey(string.Format(@"Software\Policies\{0}\DriveMappings", @"RES\HyperDrive"));
                            if (key == null)
                            {
                                key = Registry.LocalMachine.OpenSubKey(string.Format(@"Software\Policies\{0}\DriveMappings", @"RES\HyperDrive"));
                            }
                        }

                        if (key != null)
                        {
                            foreach (string strKeyName in key.GetValueNames())
                            {
                                RegistryValueKind valueKind = key.GetValueKind(strKeyName);
                                // A string value maps to a one-element list and a multi-string
                                // value to one entry per string. Other kinds, such as DWORD, are
                                // skipped. Environment variables in the values are expanded, so
                                // %USERNAME% becomes the current user name.
                                if (valueKind == RegistryValueKind.String)
                                {
                                    // Names are trimmed and upper-cased here, so lookups by
                                    // workspace name must use upper case, while DriveTypeMappings
                                    // keeps the original case. GetValue with the upper-cased name
                                    // still finds the value, because registry value names are
                                    // case-insensitive.
                                    string strWorkspaceName = strKeyName.Trim().ToUpper();

                                    string driveLetter = key.GetValue(strWorkspaceName).ToString().Trim();

                                    // Dictionary.Add throws on a duplicate key. The catch below
                                    // then reports the error, and the entries added so far are
                                    // returned.
                                    dicDriveMappings.Add(strWorkspaceName, new List<string>() { Environment.ExpandEnvironmentVariables(driveLetter) });
                                }
                                else if (valueKind == RegistryValueKind.MultiString)
                                {
                                    string strWorkspaceName = strKeyName.Trim().ToUpper();

                                    string[] strRegLabelValues = key.GetValue(strWorkspaceName) as string[];

                                    // Each string of the multi-string value is trimmed before
                                    // expansion, and the resulting list keeps the registry order.
                                    dicDriveMappings.Add(strWorkspaceName, new List<string>(from strRegLabelValue in strRegLabelValues
                                                                                            select Environment.ExpandEnvironmentVariables(strRegLabelValue.Trim())));

                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are reported through the error report manager and not thrown. The
                        // caller receives whatever was collected before the failure.
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.registryDriveMappingsFailed, "Failed to get DriveMappings Setting", e);
                    }
                }

                return dicDriveMappings;
            }
        }

        /// <summary>
        /// Returns a List of Drive Type Mappings
        /// </summary>
        public static Dictionary<string, List<string>> DriveTypeMappings
        {
            get
            {
                // Uses the same registry search and value handling as DriveMappings, under
                // DriveTypeMappings, without upper-casing the names. Failures are reported with
                // the same log code and message.
                Dictionary<string, List<string>> dicDriveMappings = new Dictionary<string, List<string>>();

                if (DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Windows)
                {
                    try
                    {
                        RegistryKey key = Registry.CurrentUser.OpenSubKey(string.Format(@"Software\Policies\{0}\DriveTypeMappings", BrandSettings.PolicyRegPath));
                        if (key == null)
                        {
                            key = Registry.LocalMachine.OpenSubKey(string.Format(@"Software\Policies\{0}\DriveTypeMappings", BrandSettings.PolicyRegPath));
                        }

                        if (BrandSettings.AppName == "braberia HyperDrive" && key == null)
                        {
                            // We are on hyperdrive, but application is not yet rebranded
                            key = Registry.CurrentUser.OpenSubKey(string.Format(@"Software\Policies\{0}\DriveTypeMappings", @"RES\HyperDrive"));
                            if (key == null)
                            {
                                key = Registry.LocalMachine.OpenSubKey(string.Format(@"Software\Policies\{0}\DriveTypeMappings", @"RES\HyperDrive"));
                            }
                        }

                        if (key != null)
                        {
                            foreach (string strKeyName in key.GetValueNames())
                            {
                                RegistryValueKind valueKind = key.GetValueKind(strKeyName);
                                if (valueKind == RegistryValueKind.String)
                                {
                                    // Only trimmed, so keys keep their registry case, unlike
                                    // DriveMappings.
                                    string strWorkspaceName = strKeyName.Trim();

                                    string driveLetter = key.GetValue(strWorkspaceName).ToString().Trim();

                                    dicDriveMappings.Add(strWorkspaceName, new List<string>() { Environment.ExpandEnvironmentVariables(driveLetter) });
                                }
                                else if (valueKind == RegistryValueKind.MultiString)
                                {
                                    string strWorkspaceName = strKeyName.Trim();

                                    string[] strRegLabelValues = key.GetValue(strWorkspaceName) as string[];

                                    dicDriveMappings.Add(strWorkspaceName, new List<string>(from strRegLabelValue in strRegLabelValues
                                                                                            select Environment.ExpandEnvironmentVariables(strRegLabelValue.Trim())));

                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.registryDriveMappingsFailed, "Failed to get DriveMappings Setting", e);
                    }
                }

                // Empty on non-Windows platforms, when no policy key exists, or when the first
                // value already failed.
                return dicDriveMappings;
            }
        }




        /// <summary>
        /// Number of sync archives to keep
        /// </summary>
        public static int NumberOfSyncArchives
        {
            get
            {
                // Default 50. No range check is done.
                return int.Parse(SettingFactory.getByName("NumberOfSyncArchives", false, 50.ToString()).Value);
            }
            set
            {
                SettingFactory.updateByName("NumberOfSyncArchives", value.ToString());
            }
        }

        /// <summary>
        /// By enabling rsync the client may use a special delta-approach integrated in Unison only to transmit the changes instead of the whole file
        /// </summary>
        public static bool EnableRsync
        {
            get
            {
                // Boolean flag with true as the default.
                return Utilities.Parser.toBool(SettingFactory.getByName("EnableRsync", false, bool.TrueString).Value);
            }
            set
            {
                SettingFactory.updateByName("EnableRsync", value.ToString());
            }
        }

        /// <summary>
        /// When a file has been changed, only rsync as long as less than this percentage of the file has changed
        /// </summary>
        public static int MaxFileChangePercentage
        {
            get
            {
                // Default 10. No bounds are enforced.
                return int.Parse(SettingFactory.getByName("MaxFileChangePercentage", false, 10.ToString()).Value);
            }
            set
            {
                SettingFactory.updateByName("MaxFileChangePercentage", value.ToString());
            }
        }

        /// <summary>
        /// Stop using rsync when percenntage of changed blocks (128kB in this version) has exceeded this process
        /// </summary>
        public static int MaxDeltaChangePercentage
        {
            get
            {
                // Default 10, kept separately from MaxFileChangePercentage.
                return int.Parse(SettingFactory.getByName("MaxDeltaChangePercentage", false, 10.ToString()).Value);
            }
            set
            {
                SettingFactory.updateByName("MaxDeltaChangePercentage", value.ToString());
            }
        }

        /// <summary>
        /// What is the minimum file size in bytes to execute the rsync approach, default value is 10MB
        /// </summary>
        public static int MinFileSize
        {
            get
            {
                // Default 10 * 1024 * 1000 = 10,240,000 bytes.
                return int.Parse(SettingFactory.getByName("MinFileSize", false, (10 * 1024 * 1000).ToString()).Value);
            }
            set
            {
                SettingFactory.updateByName("MinFileSize", value.ToString());
            }
        }
        /// <summary>
        /// What is the Chunk Size in bytes server sends at one time during uplaod of single file
        /// </summary>
        public static int TransitionChunkSize
        {
            get
            {
                // Default 1024 * 1000 = 1,024,000 bytes.
                return int.Parse(SettingFactory.getByName("TransitionChunkSize", false, (1024 * 1000).ToString()).Value);
            }
            set
            {
                SettingFactory.updateByName("TransitionChunkSize", value.ToString());
            }
        }
        /// <summary>
        /// 	How long a bandwidth limit should be guaranteed (periodically turned over)
        /// </summary>
        public static int TrafficTurnoverInMinutes
        {
            get
            {
                // Minutes, with a default of 5.
                return int.Parse(SettingFactory.getByName("TrafficTurnoverInMinutes", false, 5.ToString()).Value);
            }
            set
            {
                SettingFactory.updateByName("TrafficTurnoverInMinutes", value.ToString());
                // The bandwidth limit update runs after the new value is stored. The two upload
                // and download limit setters below follow the same order.
                PersistentConnectionManager.getInstance().UpdateBandwidthLimit();
            }
        }
        /// <summary>
        /// Limit for upload traffic in bytes per second
        /// </summary>
        public static long UploadBytesPerSecond
        {
            get
            {
                // The default -1 is stored as text and long.Parse accepts it. The value is
                // returned without clamping.
                return long.Parse(SettingFactory.getByName("UploadBytesPerSecond", false, (-1).ToString()).Value);
            }
            set
            {
                SettingFactory.updateByName("UploadBytesPerSecond", value.ToString());
                PersistentConnectionManager.getInstance().UpdateBandwidthLimit();
            }
        }
        /// <summary>
        /// Limit for download traffic in bytes per second
        /// </summary>
        public static long DownloadBytesPerSecond
        {
            get
            {
                // Same pattern as UploadBytesPerSecond, with -1 as the default.
                return long.Parse(SettingFactory.getByName("DownloadBytesPerSecond", false, (-1).ToString()).Value);
            }
            set
            {
                SettingFactory.updateByName("DownloadBytesPerSecond", value.ToString());
                PersistentConnectionManager.getInstance().UpdateBandwidthLimit();
            }
        }

        /// <summary>
        /// Timer in Minutes for the local disk space check, if some drive is running low on available space
        /// </summary>
        public static int LocalDiskSpaceTimer
        {
            get
            {
                // Clamped on read to 1 through 15 minutes, so 0 reads as 1 and 30 reads as 15.
                int intLocalDiskSpaceTimer = int.Parse(SettingFactory.getByName("LocalDiskSpaceTimer", false, "5").Value);

                if (intLocalDiskSpaceTimer < 1)
                {
                    intLocalDiskSpaceTimer = 1;
                }
                else if (intLocalDiskSpaceTimer > 15)
                {
                    intLocalDiskSpaceTimer = 15;
                }
                return intLocalDiskSpaceTimer;
            }
            set
            {                
                // The setter stores the raw value, so the stored text can lie outside the range
                // the getter returns.
                SettingFactory.updateByName("LocalDiskSpaceTimer", value.ToString());
            }
        }

        /// <summary>
        /// Allow display of proxy credentials
        /// </summary>
        public static bool AskProxyCredentials
        {
            get
            {
                // Held only in memory with true as the default, so it resets on each start. It is
                // not part of the settings store.
                return _blnAskProxyCredentials;
            }
            set
            {
                _blnAskProxyCredentials = value;
            }
        }

        private static bool _blnAskProxyCredentials = true;

        public static bool DriveMappingBlocksFileserverOperations
        {
            get
            {
                // True only when at least one drive mapping exists and both AllowImporting and
                // EnableNewFileserverPopup are false. Each evaluation reads the registry and two
                // settings.
                return DriveMappings.Count > 0 && AllowImporting == false && EnableNewFileserverPopup == false;
            }
        }

        /// <summary>
        /// What's the percentage threshold for disk usage warnings?
        /// </summary>
        public static int LocalDiskSpaceThresholdPercentage
        {
            get
            {
                //Allowed values are 1, 5, 10, 15, 20, and 25
                int[] allowedSettings = new int[] { 1, 5, 10, 15, 20, 25 };
                // Default 1. Non-numeric text throws before the allowed-value check.
                int settingsValue = int.Parse(SettingFactory.getByName("LocalDiskSpaceThresholdPercentage", false, "1").Value);

                // A stored value outside 1, 5, 10, 15, 20 and 25 reads as 1, so 7 becomes 1. The
                // setter accepts any integer.
                if (allowedSettings.Contains(settingsValue))
                {
                    return settingsValue;
                }
                else
                {
                    return 1;
                }
            }
            set
            {
                SettingFactory.updateByName("LocalDiskSpaceThresholdPercentage", value.ToString());
            }
        }

        /// <summary>
        /// URL to open for activating the message queue
        /// </summary>
        public static string ActivateMessageQueueFAQUrl
        {
            get
            {
                // Defaults to CustomerSupportUrl, which is itself resolved from the store on each
                // read.
                return SettingFactory.getByName("ActivateMessageQueueFAQUrl", true, CustomerSupportUrl).Value;
            }
            set
            {
                SettingFactory.updateByName("ActivateMessageQueueFAQUrl", value);
            }
        }

        public static string AssemblyLocation()
        {
            // Uses the entry assembly rather than the executing one used by ProgFilesDir and
            // ClientVersion, so it points at the launched executable.
            return Assembly.GetEntryAssembly().Location;
        }

        #region Support Functions

        /// <summary>
        /// Replaces each %NAME% occurrence with the value of the environment variable NAME, so
        /// %TEMP%\x becomes the temp path followed by \x. Any exception returns the input
        /// unchanged, and a null input comes back as null.
        /// </summary>
        protected static string replaceEnvVars(string pSource)
        {
            try
            {
                string result = pSource;
                foreach (DictionaryEntry variable in Environment.GetEnvironmentVariables())
                {
                    string strToFind = "%" + variable.Key.ToString() + "%";
                    // String.Replace is case-sensitive, so %temp% stays unchanged when the
                    // variable is named TEMP. Variables are applied in enumeration order, and an
                    // inserted value that contains another %NAME% may be replaced by a later pass.
                    result = result.Replace(strToFind, variable.Value.ToString().ToString());
                }

                return result;
            }
            catch (Exception) { return pSource; }
        }

        #endregion

        public static string[] RightToLeftLanguages
        {
            get
            {
                // A new array is returned on every read, so callers may change it without
                // affecting others.
                return new string[] { "ar-EG" }; //Add any other rtl-language cultures here
            }
        }

        /// <summary>
        /// Log level of the client
        /// </summary>
        public static string LogLevel
        {
            get
            {
                // The default is the name of the INFO level. The stored string is not checked
                // against the known levels.
                return SettingFactory.getByName("LogLevel", false, Logging.LogLevel.INFO.ToString()).Value;
            }
            set
            {
                SettingFactory.updateByName("LogLevel", value);
            }
        }

        #endregion Fixed Settings

        /// <summary>
        /// Cache for Language, where empty means unresolved. Only the Language getter and setter
        /// read or write it.
        /// </summary>
        private static string strLanguage = String.Empty;

    }
}
