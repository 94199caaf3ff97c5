/*
 * Decides which files and folders get an icon overlay and registers overlay handlers with the
 * shell. Each concrete handler names the statuses it represents; CanShowOverlay asks GetPathStatus
 * for the path's status and shows the overlay when that status is in the handler's set.
 * GetPathStatus reads a read-only SQLite database in a configuration folder that comes from a
 * policy registry value or from local application data. It finds the workspace whose mount point
 * contains the path and resolves the status from ignore patterns and stored path statuses. The
 * custom register and unregister functions add or remove the handler's entry under the shell's
 * overlay identifiers key.
 */
using Microsoft.Data.Sqlite;
using Microsoft.Win32;
using BelnoZo.Branding;
using ShellExtension.Logger;
using System.Collections.Generic;
using System.Data.Linq;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Text.RegularExpressions;

namespace ShellExtension.Base
{
    using SharpShell.Attributes;
    using SharpShell.Interop;
    using SharpShell.SharpIconOverlayHandler;
    using SharpShell.SharpThumbnailHandler;
    using ShellExtension.Data;

    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.IO;
    using System.Linq;
    using SharpShell.SharpContextMenu;
    using SharpShell.ServerRegistration;
    using SharpShell.Extensions;

    [ComVisible(true)]
    public abstract class Overlaybase : SharpIconOverlayHandler
    {
        #region Status
        /// <summary>
        /// These are the statuses for which this handler draws its overlay; CanShowOverlay tests
        /// GetPathStatus's result against them with Contains.
        /// </summary>
        public abstract IEnumerable<Status> RepresentingStatusses { get; }
        /// <summary>
        /// Explorer uses only the first 15 entries of ShellIconOverlayIdentifiers; reaching this
        /// count only produces a warning at registration.
        /// </summary>
        private const int MaximumOverlayIdentifiers = 15;
        #endregion

        #region Constructor
        static Overlaybase()
        {
            // The resolver is hooked once per AppDomain, before any handler instance exists, so
            // that dependencies can be found next to this assembly inside the host process.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveLocally;
        }

        static System.Reflection.Assembly ResolveLocally(object sender, ResolveEventArgs args)
        {
            // The requested assembly's simple name plus ".dll" is looked up in this assembly's
            // folder, so a request for Microsoft.Data.Sqlite loads Microsoft.Data.Sqlite.dll from
            // there. Returning null when the file is absent lets resolution fail as usual.
            string dllPath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), new System.Reflection.AssemblyName(args.Name).Name + ".dll");
            if (!File.Exists(dllPath)) return null;
            return System.Reflection.Assembly.LoadFrom(dllPath);
        }

        #endregion
        #region Methods
        protected override bool CanShowOverlay(string path, FILE_ATTRIBUTE attributes)
        {
            return this.RepresentingStatusses.Contains(GetPathStatus(path));
        }

        protected override int GetPriority()
        {
            // Zero is the highest priority an overlay identifier can report.
            return 0;// The priority default we we will return 
        }

        /// <summary>
        /// Reads a policy value from the current user's policy key and falls back to the machine
        /// key when the user key or the value is missing. Environment variables are expanded, so a
        /// value such as %APPDATA%\X becomes an absolute path. Blank values, missing keys and any
        /// exception give null.
        /// </summary>
        private static string? GetRegistryValue(string sName)
        {
            try
            {
                RegistryKey regCU = Registry.CurrentUser.OpenSubKey(string.Concat("Software\\Policies\\", BrandSettings.PolicyRegPath));
                if (regCU == null || regCU.GetValue(sName) == null)
                {
                    // Open the key at HKEY_LOCAL_MACHINE
                    regCU = Registry.LocalMachine.OpenSubKey(string.Concat("Software\\Policies\\", BrandSettings.PolicyRegPath));
                }
                if (regCU != null && regCU.GetValue(sName) != null)
                {
                    string? regVal = regCU.GetValue(sName).ToString();
                    if (!string.IsNullOrWhiteSpace(regVal))
                    {
                        return Environment.ExpandEnvironmentVariables(regVal);
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static string ConfigDir
        {
            get
            {
                // A ConfigLocation policy value overrides the default folder, which is named after
                // the app under local application data.
                return GetRegistryValue("ConfigLocation") ?? Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), BrandSettings.AppName);
            }
        }

        private static string DataSource
        {
            get
            {
                return Path.Combine(ConfigDir, "shell.db");
            }
        }
        #endregion
        /// <summary>
        /// Resolves a path in stages, and the first stage that gives a result wins: the workspace
        /// mount point, then ignore patterns, the exact path entry, entries below the path, entries
        /// above it, and finally the workspace default. Any exception is logged, and the method
        /// returns whatever status was set before it, or None if nothing was.
        /// </summary>
        public static Status GetPathStatus(string path)
        {
            Status status = Status.None;
            // With neither the main app process nor the service process running, the database is
            // not opened at all.
            if (System.Diagnostics.Process.GetProcessesByName(BrandSettings.AppExeName).Length == 0 &&
                System.Diagnostics.Process.GetProcessesByName("Service.windows").Length == 0)
            {
                // BRABERIA process not running, no status needed
                return Status.None;
            }
            try
            {
                using (SqliteConnection connection = new SqliteConnection())
                {
                    // ReadOnly mode opens the existing database without creating it, so a missing
                    // file makes Open throw and the error is logged.
                    SqliteConnectionStringBuilder ConnectionString = new SqliteConnectionStringBuilder() { DataSource = DataSource, Mode = SqliteOpenMode.ReadOnly };
                    connection.ConnectionString = ConnectionString.ConnectionString;
                    connection.Open();
                    using (DataContext dataContext = new DataContext(connection))
                    {
                        // All workspace rows are read and filtered in memory. A path matches when
                        // it equals the mount point or starts with the mount point plus one
                        // backslash, so D:\Work matches D:\Work\a.txt but not D:\Workspace\a.txt.
                        // The first match wins.
                        Workspace? workspace = dataContext.ExecuteQuery<Workspace>("SELECT * FROM Workspace")
                            .Where(ws => !string.IsNullOrEmpty(ws.MountPoint) &&
                            (ws.MountPoint == path || // if the path is equals mount point 
                             path.StartsWith(ws.MountPoint.EndsWith("\\") ? ws.MountPoint : ws.MountPoint + "\\"))) // check the path is start with mount point or end with '\'
                            .FirstOrDefault();
                        // When the path is the mount point of a workspace whose status is InSync,
                        // it takes the else branch with an empty relative path, so stored entries
                        // can still decide its status.
                        if (workspace != null)
                        {
                            //the path is workspace path, will read these information 
                            if (path.Equals(workspace.MountPoint, StringComparison.CurrentCultureIgnoreCase)
                                && workspace.WorkspaceStatus != Status.InSync)
                            {
                                //if path is mount path, the status is equals workspace status
                                status = workspace.WorkspaceStatus;
                            }
                            else
                            {
                                //The path belongs to the workspace, cut out the mount path, and query the status
                                path = path.Remove(0, workspace.MountPoint.Length);
                                // Removing the mount point leaves a relative path. For D:\Work and
                                // D:\Work\docs\a.txt it becomes docs\a.txt once the leading
                                // separator is dropped, which is the form compared against Pattern
                                // and SyncPath below.
                                path = path.StartsWith(Path.DirectorySeparatorChar.ToString()) ? path.Substring(1) : path;

                                // match with ignored item list
                                if (dataContext.ExecuteQuery<Ignore>("SELECT * FROM Ignore WHERE Ignore.WorkspaceID = {0} OR Ignore.WorkspaceID ISNULL OR Ignore.WorkspaceID = '';", workspace.Name)
                                    .Any(i => Regex.IsMatch(path, i.Pattern)))
                                {
                                    // Patterns apply from this workspace and from rows whose
                                    // WorkspaceID is null or empty, and a single regex match on
                                    // the relative path is enough.
                                    status = Status.Ignored;
                                }
                                else
                                {
                                    // exact match the sync path status
                                    PathStatus? pathStatus = dataContext.ExecuteQuery<PathStatus>(
                                    "SELECT * FROM PathStatus WHERE PathStatus.WorkspaceID = {0} AND PathStatus.SyncPath = {1} LIMIT 1;", workspace.Name, path)
                                        .SingleOrDefault();
                                    // An exact row for the relative path wins. Otherwise the next
                                    // query looks at entries below the path, and the one after
                                    // that at entries above it.
                                    if (pathStatus != null)
                                    {
                                        status = pathStatus.SyncPathStatus;
                                    }
                                    else
                                    {
                                        // match the file path in the sync dir path
                                        pathStatus = dataContext.ExecuteQuery<PathStatus>(
                                       "SELECT * FROM PathStatus WHERE PathStatus.WorkspaceID = {0} AND PathStatus.SyncPath Like {1} || '\\%' ORDER BY PathStatus.SyncPathStatus DESC LIMIT 1;"
                                       ,
                                       workspace.Name, path)
                                           .SingleOrDefault();
                                        // For a folder, the descendant entry with the highest
                                        // SyncPathStatus value is taken, so docs shows the
                                        // strongest status found among the docs\... rows.
                                        if (pathStatus != null)
                                        {
                                            status = pathStatus.SyncPathStatus;
                                        }
                                        else
                                        {
                                            // match the file path in the sync path
                                            pathStatus = dataContext.ExecuteQuery<PathStatus>(
                                           "SELECT * FROM PathStatus WHERE PathStatus.WorkspaceID = {0} AND {1} LIKE PathStatus.SyncPath || '\\%' ORDER BY PathStatus.SyncPathStatus DESC, LENGTH(SyncPath) DESC LIMIT 1;"
                                           ,
                                           workspace.Name, path)
                                               .SingleOrDefault();
                                            // Among stored paths that contain this one, the
                                            // highest SyncPathStatus wins and ties go to the
                                            // longest, that is the deepest, SyncPath. If nothing
                                            // matches, a workspace flagged IsFreshImport gives
                                            // Warning and any other gives InSync.
                                            if (pathStatus != null)
                                            {
                                                status = pathStatus.SyncPathStatus;
                                            }
                                            else
                                            {
                                                // not matching any sync path, the status is InSync in workspace 
                                                status = workspace.IsFreshImport ? Status.Warning : Status.InSync;
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                // Logging here keeps a database failure from reaching the shell.
                BRABERIALog.log(ex);
            }
            return status;
        }

        private static string ToKey(string name)
        {
            // Three leading spaces and an underscore sort the key ahead of most names, because
            // Explorer takes overlay identifiers in alphabetical order. For a type named
            // SyncedOverlay the key is "   _SyncedOverlay".
            return string.Format("   _{0}", name);
        }

        /// <summary>
        /// Writes the handler's key under HKLM ShellIconOverlayIdentifiers, in the registry view
        /// that matches the registration type, with the class GUID as the key's default value.
        /// Being at the 15-entry limit only prints a warning, while a key that cannot be opened or
        /// created throws.
        /// </summary>
        [CustomRegisterFunction]
        internal static void CustomRegisterFunction(Type serverType, RegistrationType registrationType)
        {
            using (
                var key =
                    registrationType == RegistrationType.OS64Bit
                        ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,RegistryView.Registry64)
                        : RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var identifiers =
                key.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ShellIconOverlayIdentifiers",
                               RegistryKeyPermissionCheck.ReadWriteSubTree,
                               RegistryRights.QueryValues | RegistryRights.CreateSubKey | RegistryRights.EnumerateSubKeys)
                )
            {
                if (identifiers == null)
                {
                    throw new InvalidOperationException("Cannot open the ShellIconOverlayIdentifiers key.");
                }

                //  If the count of handlers is more than the maximum, there's nothing to do but fail.
                if (identifiers.GetSubKeyNames().Count() >= MaximumOverlayIdentifiers)
                {
                    Console.Error.WriteLine(
                        "There are already the maximum number of overlay handlers registered for the system. Although '{0}' is being registered, it might not be used by Windows Explorer.",
                        ToKey(serverType.Name));
                }

                using (var id = identifiers.CreateSubKey(ToKey(serverType.Name)))
                {
                    if (id == null)
                    {
                        throw new InvalidOperationException("Cannot create the key for the overlay server.");
                    }
                    id.SetValue(null, serverType.GUID.ToRegistryString());
                }
                return;
            }
            }

        /// <summary>
        /// Removes the handler's key from the same registry view; the requested rights include
        /// Delete, which DeleteSubKey needs. A missing key throws, so unregistering twice fails.
        /// </summary>
        [CustomUnregisterFunction]
        internal static void CustomUnregisterFunction(Type serverType, RegistrationType registrationType)
        {
            using (
                var key =
                    registrationType == RegistrationType.OS64Bit
                        ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                        : RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var identifiers =
                key.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ShellIconOverlayIdentifiers",
                               RegistryKeyPermissionCheck.ReadWriteSubTree,
                               RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify |
                               RegistryRights.Delete | RegistryRights.ReadPermissions)
                )
            {
                if (identifiers == null)
                {
                    throw new InvalidOperationException("Cannot open the ShellIconOverlayIdentifiers key.");
                }

                if (identifiers.GetSubKeyNames().Any(skn => skn == ToKey(serverType.Name)))
                {
                    Console.Out.WriteLine("Removing '{0}'", ToKey(serverType.Name));
                    identifiers.DeleteSubKey(ToKey(serverType.Name));
                }
                else
                {
                    throw new Exception(string.Format("Key '{0}' not found!", ToKey(serverType.Name)));
                }
            }
        }
        #region Constructor
        protected Overlaybase()
        {

        }
        #endregion
    }
}
