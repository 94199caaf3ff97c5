/*
 * Keeps a local shell-extension database in step with the sync engine, so the file manager can
 * draw status overlays and offer context-menu actions. Factory, archive and IPC events each re-run
 * their handler on the shell thread switcher and then write workspace, ignore-pattern, path-status
 * and setting rows. On Windows each handler opens and disposes its own ShellDataContext. On other
 * platforms all handlers share the single ShellDataContextOSX.Instance. Handlers queue explorer
 * refresh requests through RefreshUI, and _changesSaved sends them once a context reports saved
 * changes, so a request is only delivered after some later save. Init must run first: it seeds the
 * database and attaches every handler.
 */
using System.Linq;
using System.Collections.Generic;
using BelnoZo.Business;
using BelnoZo.Branding.Properties;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces.Properties;
using Utilities;
using Utilities.Interfaces;
using Utilities.Threading;
using SyncLib.Archive;
using Utilities.Extensions;
using System.IO;
using SyncLib.Replica;
using SyncLib.Client;
using System.Text.RegularExpressions;
using SyncLib.Database;
using System.Diagnostics;
using System.Data.Entity;
using ShellExtension.Data;
using System;
using log4net;
using Utilities.Extensions;
using Unity;
using Workspace = BelnoZo.Business.Workspace;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// Process-wide singleton that bridges business-layer change events and shell IPC requests to
    /// the shell database and the explorer refresh calls.
    /// </summary>
    public class ShellTask
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ShellTask));

        /// <summary>
        /// Guards _globalRefresh, _refreshDrives and _refreshPaths, which RefreshUI fills and
        /// _changesSaved drains, possibly from different threads.
        /// </summary>
        private object LOCK = new object();
        /// <summary>
        /// Set when a caller asked for a refresh with no path, or by _changesSaved when too many
        /// drive refreshes are queued; on Windows it replaces the per-path refreshes with one
        /// refresh of everything.
        /// </summary>
        private bool _globalRefresh;
        /// <summary>
        /// Paths queued as drive-level refreshes (workspace mount points); any entry here also
        /// makes _changesSaved restart the overlay.
        /// </summary>
        private List<string> _refreshDrives;
        /// <summary>
        /// Every queued path, including drive paths, since RefreshUI adds a drive path to both
        /// lists; duplicates are removed only when the queue is flushed.
        /// </summary>
        private List<string> _refreshPaths;

        /// <summary>
        /// Runs once from the static constructor and hooks _changesSaved to the save event of the
        /// context type for the current platform, so queued refreshes go out after any save by any
        /// handler.
        /// </summary>
        private ShellTask()
        {
            _globalRefresh = false;
            _refreshDrives = new List<string>();
            _refreshPaths = new List<string>();
            if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                ShellDataContext.ChangesSaved += _changesSaved;
            else
                ShellDataContextOSX.ChangesSaved += _changesSaved;
        }

        /// <summary>
        /// Set once in the static constructor; the private constructor keeps this the only
        /// instance.
        /// </summary>
        public static ShellTask Instance { get; private set; }

        static ShellTask()
        {
            Instance = new ShellTask();
        }

        /// <summary>
        /// These accessors return the factory singletons on every call instead of caching them, so
        /// subscribe and unsubscribe calls always act on the same objects.
        /// </summary>
        public IWorkspaceFactory WorkspaceFactoryInstance
        {
            get { return WorkspaceFactory.getInstance(); }
        }

        public SystemIgnoreFactory SystemIgnoreFactoryInstance
        {
            get { return SystemIgnoreFactory.getInstance() as SystemIgnoreFactory; }
        }

        public ILocalReplicaFactory LocalReplicaFactoryInstance
        {
            get { return LocalReplicaFactory.getInstance(); }
        }

        public IUserIgnoreFactory UserIgnoreFactoryInstance
        {
            get { return UserIgnoreFactory.getInstance(); }
        }

        public IAccountFactory AccountFactoryInstance
        {
            get { return AccountFactory.getInstance(); }
        }

        /// <summary>
        /// Seeds the shell database and attaches all event handlers. If SendMessage.CanSendMessage
        /// is false it returns before doing anything, so no handler is ever attached and the
        /// database stays untouched.
        /// </summary>
        public void Init()
        {
            if (!SendMessage.CanSendMessage) return;
            if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
            {
                // Windows seeding runs on every start, with no check of Init's result, unlike the
                // other platform.
                Utilities.ShellDataContext.Init(Settings.ShellDBPath, Settings.ShellDBCreateScriptPath);
                using (var ctx = new ShellDataContext())
                {
                    // System ignore patterns go in once per distinct FSWatcherPattern with an
                    // empty WorkspaceID; TestSystemIgnore later treats a blank WorkspaceID as a
                    // system ignore, which separates these rows from per-workspace user ignores.
                    ctx.Ignores.AddRange(SystemIgnoreFactoryInstance.GetAll().Select(si => si.FSWatcherPattern).Distinct()
                        .Select(pt => new ShellExtension.Data.Ignore { Pattern = pt, WorkspaceID = "" }));
                    // Folder sync starts disabled; AccountFactoryInstance_ObjectsUpdated later
                    // sets it from the settings once an account is logged on.
                    ctx.ShellSettings.Add(new ShellSetting { Name = "AllowFolderSync", Value = bool.FalseString });
                    ctx.SaveChanges();
                }
            }
            else
            {
                // On this platform rows are seeded only when Init returns true, and no
                // AllowFolderSync row is created here; the account handler creates it when it is
                // missing.
                if (ShellDataContextOSX.Init(Settings.ShellDBPath, Settings.ShellDBCreateScriptPath))
                {
                    var ctx = ShellDataContextOSX.Instance;
                    ctx.Ignores.AddRange(SystemIgnoreFactoryInstance.GetAll().Select(si => si.FSWatcherPattern).Distinct()
                        .Select(pt => new ShellExtension.Data.Ignore { Pattern = pt, WorkspaceID = "" }));
                    ctx.SaveChanges();
                }
            }

            // Handlers are attached only after seeding, so a factory event raised during seeding
            // does not reach them.
            AccountFactoryInstance.ObjectsUpdated += AccountFactoryInstance_ObjectsUpdated;
            UserIgnoreFactoryInstance.AllObjectsDeleted += UserIgnoreFactoryInstance_AllObjectsDeleted;
            UserIgnoreFactoryInstance.ObjectsDeleted += UserIgnoreFactoryInstance_ObjectsDeleted;
            UserIgnoreFactoryInstance.ObjectsUpdated += UserIgnoreFactoryInstance_ObjectsUpdated;
            EventChanges.EventsDeleted += ArchiveEvent_eventsDeleted;
            EventChanges.EventsUpdated += ArchiveEvent_eventsUpdated;
            SystemIgnoreFactoryInstance.AllObjectsDeleted += SystemIgnoreFactoryInstance_AllObjectsDeleted;
            SystemIgnoreFactoryInstance.ObjectsDeleted += SystemIgnoreFactoryInstance_ObjectsDeleted;
            SystemIgnoreFactoryInstance.ObjectsUpdated += SystemIgnoreFactoryInstance_ObjectsUpdated;
            WorkspaceFactoryInstance.AllObjectsDeleted += WorkspaceFactoryInstance_AllObjectsDeleted;
            WorkspaceFactoryInstance.ObjectsDeleted += WorkspaceFactoryInstance_ObjectsDeleted;
            WorkspaceFactoryInstance.ObjectsUpdated += WorkspaceFactoryInstance_ObjectsUpdated;
            LocalReplicaFactoryInstance.ObjectsUpdated += LocalReplicaFactoryInstance_ObjectsUpdated;
            SettingFactory.getInstance().ObjectsUpdated += Settings_ObjectsUpdated;
            IpcListener.ipcContextEvent += IpcListener_ipcContextEvent;
            IpcListener.ipcLookup += IpcListener_ipcLookup;
            // The overlay starts last, after the database has been seeded and lookups can be
            // answered.
            ShellExtensionsControl.StartOverlay();
        }

        /// <summary>
        /// Records new or changed archive events as path-status rows for the replica's workspace.
        /// Each changed path and every parent folder up to the mount point is queued for refresh.
        /// An in-sync workspace is demoted to PendingSync.
        /// </summary>
        private void ArchiveEvent_eventsUpdated(ILocalReplica pReplica, List<Event> pEvents)
        {
            // Every handler in this class begins this way: off the shell thread it re-invokes
            // itself through the shell switcher with the same arguments and returns, and the body
            // runs only once no switch is required.
            var ts = new TypeSafeAsyncThreadSwitcher<ILocalReplica, List<Event>>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(ArchiveEvent_eventsUpdated, pReplica, pEvents);
            else
            {
                // These lookups sit outside any try block, so a workspace name the factories
                // cannot resolve ends the handler before any row is touched.
                var objWS = WorkspaceFactoryInstance.getByName(pReplica.WorkspaceName);
                var localReplica = LocalReplicaFactoryInstance.getByWorkspace(objWS);
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    // Workspaces with a direct server link get no per-path status rows; their
                    // overlay is driven only by the workspace status.
                    if (!localReplica.DirectServerLink)
                    {
                        using (var ctx = new ShellDataContext())
                        {
                            // Shell workspace rows are keyed by the business workspace name; a
                            // workspace that is not mounted has no row, and then only the save
                            // below runs.
                            var shellWorkspace = ctx.Workspaces.SingleOrDefault(ws => ws.Name == objWS.Name);
                            if (shellWorkspace != null)
                            {
                                foreach (var syncPath in pEvents)
                                {
                                    var isNew = false;
                                    try
                                    {
                                        // The event carries its status as a string; Enum.Parse
                                        // throws for a name that is not a SyncLib.SyncStatus
                                        // member, and the catch below then skips only that event.
                                        var status = GetStatusFrom((SyncLib.SyncStatus)Enum.Parse(typeof(SyncLib.SyncStatus), syncPath.SyncStatus), syncPath);

                                        // SingleOrDefault throws if two rows share the workspace
                                        // and path; the catch then skips that event.
                                        var path = ctx.PathStatuses.SingleOrDefault(ps => ps.WorkspaceID == shellWorkspace.Name && ps.SyncPath == syncPath.Path);
                                        if (path == null)
                                        {
                                            // A new row starts as Pending and is overwritten just
                                            // below; isNew forces the refresh even when the
                                            // computed status is also Pending.
                                            path = ctx.PathStatuses.Create();
                                            path.WorkspaceID = shellWorkspace.Name;
                                            path.SyncPath = syncPath.Path;
                                            path.SyncPathStatus = Status.Pending;
                                            ctx.PathStatuses.Add(path);
                                            isNew = true;
                                        }

                                        // An unchanged status queues no refresh, which keeps
                                        // repeated events from flooding the explorer.
                                        if (isNew || path.SyncPathStatus != status)
                                        {
                                            path.SyncPathStatus = status;

                                            // this is to make sure that the
                                            // the interface reacts instantly
                                            RefreshUI(Path.Combine(shellWorkspace.MountPoint, path.SyncPath));

                                            // Walks up the relative path and refreshes each parent
                                            // so folder overlays reflect the child. Example:
                                            // "docs\a\b.txt" queues mount\docs\a, then mount\docs,
                                            // then the mount point itself, where GetDirectoryName
                                            // yields an empty string and the loop stops.
                                            var pathTemp = path.SyncPath;
                                            while (!string.IsNullOrWhiteSpace(pathTemp))
                                            {
                                                try
                                                {
                                                    pathTemp = Path.GetDirectoryName(pathTemp);
                                                    RefreshUI(Path.Combine(shellWorkspace.MountPoint, string.IsNullOrWhiteSpace(pathTemp) ? string.Empty : pathTemp));
                                                }
                                                catch
                                                {

                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // no action needed
                                    }
                                }

                                // Runs after the loop even when no event changed a row, so any
                                // batch of updates marks an in-sync workspace as pending and
                                // queues its mount point as a drive refresh.
                                if (shellWorkspace.WorkspaceStatus == Status.InSync)
                                {
                                    shellWorkspace.WorkspaceStatus = Status.PendingSync;
                                    RefreshUI(shellWorkspace.MountPoint, true);
                                }
                            }

                            // Saving raises ChangesSaved, which delivers the refreshes queued
                            // above.
                            ctx.SaveChanges();
                        }
                    }
                }
                else
                {
                    // The shared context is saved at the end even for direct-link workspaces,
                    // which also commits anything other handlers left pending on it.
                    var ctx = ShellDataContextOSX.Instance;
                    if (!localReplica.DirectServerLink)
                    {
                        var shellWorkspace = ctx.Workspaces.SingleOrDefault(ws => ws.Name == objWS.Name);
                        if (shellWorkspace != null)
                        {
                            foreach (var syncPath in pEvents)
                            {
                                var isNew = false;
                                try
                                {
                                    var status = GetStatusFrom((SyncLib.SyncStatus)Enum.Parse(typeof(SyncLib.SyncStatus), syncPath.SyncStatus), syncPath);

                                    var path = ctx.PathStatuses.SingleOrDefault(ps => ps.WorkspaceID == shellWorkspace.Name && ps.SyncPath == syncPath.Path);
                                    if (path == null)
                                    {
                                        path = ctx.PathStatuses.Create();
                                        path.WorkspaceID = shellWorkspace.Name;
                                        path.SyncPath = syncPath.Path;
                                        path.SyncPathStatus = Status.Pending;
                                        ctx.PathStatuses.Add(path);
                                        isNew = true;
                                    }

                                    if (isNew || path.SyncPathStatus != status)
                                    {
                                        path.SyncPathStatus = status;

                                        // this is to make sure that the
                                        // the interface reacts instantly
                                        RefreshUI(Path.Combine(shellWorkspace.MountPoint, path.SyncPath));

                                        // Same parent walk as on Windows, but as a do-while on the
                                        // relative path: "docs/a.txt" queues mount/docs and then
                                        // the mount point, where GetDirectoryName returns an empty
                                        // string.
                                        var pathTemp = path.SyncPath;
                                        do
                                        {
                                            try
                                            {
                                                pathTemp = Path.GetDirectoryName(pathTemp);
                                                RefreshUI(Path.Combine(shellWorkspace.MountPoint, pathTemp));
                                            }
                                            catch
                                            {

                                            }
                                        } while (!string.IsNullOrWhiteSpace(pathTemp));
                                    }
                                }
                                catch
                                {
                                    // no action needed
                                }
                            }

                            if (shellWorkspace.WorkspaceStatus == Status.InSync)
                            {
                                shellWorkspace.WorkspaceStatus = Status.PendingSync;
                                RefreshUI(shellWorkspace.MountPoint, true);
                            }
                        }
                    }

                    // One save covers the whole batch; on this platform it runs whether or not the
                    // workspace was found.
                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Removes the path-status rows of deleted archive events and queues refreshes for each
        /// removed path, its parent folders and the workspace mount point. Each event is handled in
        /// its own try block, so one failure does not stop the rest.
        /// </summary>
        private void ArchiveEvent_eventsDeleted(ILocalReplica pReplica, List<Event> pEvents)
        {
            var ts = new TypeSafeAsyncThreadSwitcher<ILocalReplica, List<Event>>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(ArchiveEvent_eventsDeleted, pReplica, pEvents);
            else
            {
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    using (var ctx = new ShellDataContext())
                    {
                        // The workspace is looked up again for every event, inside the try block,
                        // so a lookup failure only skips that event.
                        foreach (var syncPath in pEvents)
                        {
                            try
                            {
                                var workspace = WorkspaceFactoryInstance.getByName(pReplica.WorkspaceName);
                                var shellWorkspace = ctx.Workspaces.SingleOrDefault(ws => ws.Name == workspace.Name);
                                if (shellWorkspace != null)
                                {
                                    // Only an existing row leads to removal and path refreshes;
                                    // when no row exists, only the drive refresh below is queued.
                                    var path = ctx.PathStatuses.SingleOrDefault(ps => ps.WorkspaceID == shellWorkspace.Name && ps.SyncPath == syncPath.Path);
                                    if (path != null)
                                    {
                                        ctx.PathStatuses.Remove(path);
                                        RefreshUI(Path.Combine(shellWorkspace.MountPoint, syncPath.Path));

                                        // Here the walk starts from the absolute path and runs
                                        // until GetDirectoryName returns null at the root, so
                                        // folders above the mount point are queued too, not just
                                        // those inside the workspace.
                                        var pathTemp = Path.GetFullPath(shellWorkspace.MountPoint + Path.DirectorySeparatorChar + path.SyncPath);
                                        do
                                        {
                                            try
                                            {
                                                pathTemp = Path.GetDirectoryName(pathTemp);
                                                RefreshUI(pathTemp);
                                            }
                                            catch
                                            {

                                            }
                                        } while (!string.IsNullOrWhiteSpace(pathTemp));
                                    }

                                    // Queued once per event, even for events with no matching row;
                                    // duplicates collapse when the queue is flushed.
                                    RefreshUI(shellWorkspace.MountPoint, true);
                                }
                            }
                            catch
                            {
                                // no action needed
                            }
                        }

                        ctx.SaveChanges();
                    }
                }
                else
                {
                    // Same removal on the shared context, with the parent walk done on the
                    // relative path as in the update handler.
                    var ctx = ShellDataContextOSX.Instance;
                    foreach (var syncPath in pEvents)
                    {
                        try
                        {
                            var workspace = WorkspaceFactoryInstance.getByName(pReplica.WorkspaceName);
                            var shellWorkspace = ctx.Workspaces.SingleOrDefault(ws => ws.Name == workspace.Name);
                            if (shellWorkspace != null)
                            {
                                var path = ctx.PathStatuses.SingleOrDefault(ps => ps.WorkspaceID == shellWorkspace.Name && ps.SyncPath == syncPath.Path);
                                if (path != null)
                                {
                                    ctx.PathStatuses.Remove(path);
                                    RefreshUI(Path.Combine(shellWorkspace.MountPoint, syncPath.Path));

                                    // Walks the relative path; for "docs/a.txt" it queues
                                    // mount/docs and then mount, where an empty string from
                                    // GetDirectoryName ends the loop.
                                    var pathTemp = path.SyncPath;
                                    do
                                    {
                                        try
                                        {
                                            pathTemp = Path.GetDirectoryName(pathTemp);
                                            RefreshUI(Path.Combine(shellWorkspace.MountPoint, pathTemp));
                                        }
                                        catch
                                        {

                                        }
                                    } while (!string.IsNullOrWhiteSpace(pathTemp));
                                }

                                RefreshUI(shellWorkspace.MountPoint, true);
                            }
                        }
                        catch
                        {
                            // no action needed
                        }
                    }

                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Answers overlay lookups from the shell extension on non-Windows platforms. It either
        /// returns all mount points and settings, or computes one path's status and sends it back.
        /// On Windows this handler does nothing.
        /// </summary>
        private void IpcListener_ipcLookup(object sender, LookupEventArgs e)
        {
            var ts = new TypeSafeAsyncThreadSwitcher<object, LookupEventArgs>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(IpcListener_ipcLookup, sender, e);
            else
            {
                // Unknown is never sent: a status reply goes out only once a workspace contains
                // the path, and by then resultStatus has been replaced.
                var resultStatus = Status.Unknown;
                if (CurrentEnvironment.Platform != Utilities.Environment.OSPlatform.Windows)
                {
                    try
                    {
                        var ctx = ShellDataContextOSX.Instance;
                        // A path-list request sends every mount point and every shell setting row,
                        // so the extension learns which folders to watch and whether folder sync
                        // is allowed.
                        if (e.RetrievePaths)
                        {
                            ShellExtensionsControl.SendPaths(ctx.Workspaces.Select(ws => ws.MountPoint).ToArray());
                            ShellExtensionsControl.SendSettings(ctx.ShellSettings.ToArray());
                        }
                        else
                        {
                            // A single trailing slash is trimmed so a folder path compares equal
                            // to its mount point, for example "/Users/u/WS/" becomes
                            // "/Users/u/WS".
                            var path = e.Path.EndsWith("/") ? e.Path.Substring(0, e.Path.Length - 1) : e.Path;
                            // Matching on MountPoint + "/" keeps "/WS2" from matching a mount at
                            // "/WS"; when mounts are nested, the longest mount point wins, so
                            // "/a/WS/sub/x" picks a mount at "/a/WS/sub" over one at "/a/WS".
                            var result = ctx.Workspaces.Where(ws => path == ws.MountPoint || path.StartsWith(ws.MountPoint + "/")).OrderByDescending(ws => ws.MountPoint.Length).FirstOrDefault();
                            if (result != null)
                            {
                                if (result.MountPoint == path)
                                    resultStatus = result.WorkspaceStatus;
                                else
                                {
                                    // Builds the workspace-relative path without a leading slash,
                                    // for example "/Users/u/WS/docs/a.txt" becomes "docs/a.txt",
                                    // the form PathStatus.SyncPath and the ignore patterns use.
                                    var relativePath = path.Replace(result.MountPoint, string.Empty);
                                    relativePath = relativePath.StartsWith("/") ? relativePath.Substring(1) : relativePath;

                                    // System ignores (null or empty WorkspaceID) and this
                                    // workspace's own ignores are tried as regular expressions;
                                    // any match reports Ignore before any sync status is
                                    // consulted.
                                    if (ctx.Ignores.Where(s => s.WorkspaceID == null || s.WorkspaceID == "" || s.WorkspaceID == result.Name).Any(s => Regex.IsMatch(relativePath, s.Pattern)))
                                        resultStatus = Status.Ignore;
                                    else
                                    {
                                        // Precedence after ignores: an exact row wins, then the
                                        // highest-ranked descendant row, then the highest-ranked
                                        // ancestor row, and with none at all the path is InSync.
                                        var syncPaths = ctx.PathStatuses.Where(p => p.WorkspaceID == result.Name);
                                        // SingleOrDefault throws InvalidOperationException on
                                        // duplicate rows; the catch below then only logs and sends
                                        // no reply.
                                        var spath = syncPaths.SingleOrDefault(p => p.SyncPath == relativePath);
                                        if (spath != null)
                                            resultStatus = spath.SyncPathStatus;
                                        else
                                        {
                                            // For a folder, rows under "relativePath/" are ranked
                                            // by the greatest Status enum value, so a folder shows
                                            // the most significant state of anything beneath it.
                                            spath = syncPaths.Where(p => p.SyncPath.StartsWith(relativePath + "/")).OrderByDescending(p => p.SyncPathStatus).FirstOrDefault();
                                            if (spath != null)
                                                resultStatus = spath.SyncPathStatus;
                                            else
                                            {
                                                // For an item with no row of its own, an ancestor
                                                // row applies: the greatest status first, then the
                                                // deepest ancestor on ties. Example: a row for
                                                // "docs" covers a lookup of "docs/a/b.txt".
                                                spath = syncPaths.Where(p => relativePath.StartsWith(p.SyncPath + "/")).OrderByDescending(p => p.SyncPathStatus).ThenByDescending(p => p.SyncPath.Length).FirstOrDefault();
                                                if (spath != null)
                                                    resultStatus = spath.SyncPathStatus;
                                                else
                                                    resultStatus = Status.InSync;
                                            }
                                        }
                                    }
                                }

                                // The reply echoes e.Path as received, trailing slash included, so
                                // the extension can match it to its request.
                                ShellExtensionsControl.SendStatus(e.Path, resultStatus);
                            }
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // InvalidOperationException is logged at info level only, and no reply is
                        // sent for this lookup.
                        log.Info("User has updated the path, will receive a new lookup");
                    }
                    catch (Exception ex)
                    {
                        log.Error("Failed to get an update");
                        log.Info(ex.Message);
                        log.Info(ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the AllowFolderSync shell setting whenever accounts change: it takes the
        /// application setting while any account is logged on, and "False" otherwise. A missing row
        /// is created first.
        /// </summary>
        private void AccountFactoryInstance_ObjectsUpdated(List<Account> arrObjects)
        {
            var ts = new TypeSafeAsyncThreadSwitcher<List<Account>>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(AccountFactoryInstance_ObjectsUpdated, arrObjects);
            else
            {
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    using (var ctx = new ShellDataContext())
                    {
                        var setting = ctx.ShellSettings.SingleOrDefault(s => s.Name == "AllowFolderSync");
                        if (setting == null)
                        {
                            setting = new ShellSetting { Name = "AllowFolderSync", Value = bool.FalseString };
                            ctx.ShellSettings.Add(setting);
                        }
                        // With no account logged on, folder sync is switched off for the shell
                        // whatever the application setting says.
                        if (AccountFactoryInstance.getLoggedOnAccounts().Any())
                            setting.Value = Settings.AllowFolderSync.ToString();
                        else
                            setting.Value = bool.FalseString;

                        ctx.SaveChanges();
                    }
                }
                else
                {
                    var ctx = ShellDataContextOSX.Instance;
                    var setting = ctx.ShellSettings.SingleOrDefault(s => s.Name == "AllowFolderSync");
                    if (setting == null)
                    {
                        setting = new ShellSetting { Name = "AllowFolderSync", Value = bool.FalseString };
                        ctx.ShellSettings.Add(setting);
                    }
                    if (AccountFactoryInstance.getLoggedOnAccounts().Any())
                        setting.Value = Settings.AllowFolderSync.ToString();
                    else
                        setting.Value = bool.FalseString;

                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Copies changes of the AllowFolderSync application setting into the shell setting row;
        /// other setting names are ignored.
        /// </summary>
        private void Settings_ObjectsUpdated(List<BelnoZo.Business.Setting> arrObjects)
        {
            var ts = new TypeSafeAsyncThreadSwitcher<List<BelnoZo.Business.Setting>>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(Settings_ObjectsUpdated, arrObjects);
            else
            {
                // Normally the list holds one AllowFolderSync entry at most; if there are several,
                // each is written and saved in turn, so the last one wins.
                foreach (var setting in arrObjects.Where(s => s.Name == "AllowFolderSync"))
                {
                    if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                    {
                        using (var ctx = new ShellDataContext())
                        {
                            // Unlike the account handler, this one does not create a missing row,
                            // so the value is dropped until that handler has added it.
                            var ss = ctx.ShellSettings.FirstOrDefault(s => s.Name == "AllowFolderSync");
                            if (ss != null)
                                ss.Value = setting.Value;
                            ctx.SaveChanges();
                        }
                    }
                    else
                    {
                        var ctx = ShellDataContextOSX.Instance;
                        var ss = ctx.ShellSettings.FirstOrDefault(s => s.Name == "AllowFolderSync");
                        if (ss != null)
                            ss.Value = setting.Value;
                        ctx.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Flags a mounted workspace as a fresh import and queues its mount point for a drive
        /// refresh. The flag is cleared on Windows once the workspace reports InSync.
        /// </summary>
        public void MarkAsFreshImport(Workspace workspace)
        {
            var ts = new TypeSafeAsyncThreadSwitcher<Workspace>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(MarkAsFreshImport, workspace);
            else
            {
                // The message check comes after the thread switch, so it is evaluated on the shell
                // thread.
                if (!SendMessage.CanSendMessage) return;

                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    using (var ctx = new ShellDataContext())
                    {
                        try
                        {
                            var shellWorkspace = ctx.Workspaces.SingleOrDefault(ws => workspace.Name == ws.Name);
                            if (shellWorkspace != null)
                            {
                                // Any error in the lookup is swallowed, and the save below still
                                // runs.
                                shellWorkspace.IsFreshImport = true;
                                RefreshUI(shellWorkspace.MountPoint, true);
                            }
                        }
                        catch
                        {
                            // no action needed
                        }

                        ctx.SaveChanges();
                    }
                }
                else
                {
                    var ctx = ShellDataContextOSX.Instance;
                    try
                    {
                        var shellWorkspace = ctx.Workspaces.SingleOrDefault(ws => workspace.Name == ws.Name);
                        if (shellWorkspace != null)
                        {
                            shellWorkspace.IsFreshImport = true;
                            RefreshUI(shellWorkspace.MountPoint, true);
                        }
                    }
                    catch
                    {
                        // no action needed
                    }

                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Detaches the handlers listed below and releases the platform context. It returns early
        /// when SendMessage.CanSendMessage is false, matching Init, which attached nothing in that
        /// case.
        /// </summary>
        public void ShutDown()
        {
            var ts = new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(ShutDown);
            else
            {
                if (!SendMessage.CanSendMessage) return;

                // Handlers must be detached before CleanUp, so no handler runs against a context
                // that has been released.
                UserIgnoreFactoryInstance.AllObjectsDeleted -= UserIgnoreFactoryInstance_AllObjectsDeleted;
                UserIgnoreFactoryInstance.ObjectsDeleted -= UserIgnoreFactoryInstance_ObjectsDeleted;
                UserIgnoreFactoryInstance.ObjectsUpdated -= UserIgnoreFactoryInstance_ObjectsUpdated;
                EventChanges.EventsDeleted -= ArchiveEvent_eventsDeleted;
                EventChanges.EventsUpdated -= ArchiveEvent_eventsUpdated;
                SystemIgnoreFactoryInstance.AllObjectsDeleted -= SystemIgnoreFactoryInstance_AllObjectsDeleted;
                SystemIgnoreFactoryInstance.ObjectsDeleted -= SystemIgnoreFactoryInstance_ObjectsDeleted;
                SystemIgnoreFactoryInstance.ObjectsUpdated -= SystemIgnoreFactoryInstance_ObjectsUpdated;
                WorkspaceFactoryInstance.AllObjectsDeleted -= WorkspaceFactoryInstance_AllObjectsDeleted;
                WorkspaceFactoryInstance.ObjectsDeleted -= WorkspaceFactoryInstance_ObjectsDeleted;
                WorkspaceFactoryInstance.ObjectsUpdated -= WorkspaceFactoryInstance_ObjectsUpdated;
                LocalReplicaFactoryInstance.ObjectsUpdated -= LocalReplicaFactoryInstance_ObjectsUpdated;
                AccountFactoryInstance.ObjectsUpdated -= AccountFactoryInstance_ObjectsUpdated;
                IpcListener.ipcContextEvent -= IpcListener_ipcContextEvent;

                // Releases the shell database context for the current platform.
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                    ShellDataContext.CleanUp();
                else
                    ShellDataContextOSX.CleanUp();
            }
        }

        /// <summary>
        /// Only queues a refresh; nothing is sent until _changesSaved runs after a context save. A
        /// null or whitespace path requests a refresh of everything, and isDrive marks the path as
        /// a drive refresh as well as a path refresh.
        /// </summary>
        private void RefreshUI(string path = null, bool isDrive = false)
        {
            lock (LOCK)
            {
                // A global request records no path; the per-path lists are kept, but on Windows
                // the flush ignores them while the flag is set.
                if (string.IsNullOrWhiteSpace(path))
                {
                    _globalRefresh = true;
                    return;
                }

                if (isDrive)
                    _refreshDrives.Add(path);

                _refreshPaths.Add(path);
            }
        }

        /// <summary>
        /// Flushes the queued refreshes after a shell context saves, on the shell thread and under
        /// LOCK, then empties the queue. Requests queued after this point wait for the next save.
        /// </summary>
        private void _changesSaved(object sender, EventArgs e)
        {
            var ts = new TypeSafeAsyncThreadSwitcher<object, EventArgs>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(_changesSaved, sender, e);
            else
            {
                lock (LOCK)
                {
                    // The flag stays true once set, and otherwise turns true when more than 15
                    // drive refreshes are queued. Example: 16 queued mount points give one
                    // explorer-wide refresh instead of 16 drive refreshes.
                    _globalRefresh = !_globalRefresh && _refreshDrives.Count > 15 || _globalRefresh;

                    if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                    {
                        // On Windows a global refresh makes one RefreshExplorer call with no path
                        // and skips the queued paths and drives.
                        if (_globalRefresh)
                        {
                            SendMessage.RefreshExplorer();
                        }
                        else
                        {
                            // Distinct prevents the same path being sent twice when several events
                            // queued it.
                            _refreshPaths.Distinct().ToList().ForEach(SendMessage.RefreshExplorer);
                            _refreshDrives.Distinct().ToList().ForEach(SendMessage.RefreshExplorerDrivers);
                        }
                    }
                    else
                    {
                        // Elsewhere the global flag is not used; only the queued paths are sent,
                        // and drive entries reach the explorer through the path list.
                        _refreshPaths.Distinct().ToList().ForEach(SendMessage.RefreshExplorer);
                    }

                    // Any queued drive refresh restarts the overlay, even when a global refresh
                    // was sent.
                    if (_refreshDrives.Any())
                        ShellExtensionsControl.RestartOverlay();

                    // The queue resets on every flush, including when nothing was queued.
                    _globalRefresh = false;
                    _refreshDrives.Clear();
                    _refreshPaths.Clear();
                }
            }
        }

        /// <summary>
        /// Applies user ignore changes for each rule's workspace: an active rule adds or updates an
        /// ignore row keyed by its regex pattern, and an inactive one removes that row. Refreshes
        /// are queued for the affected area.
        /// </summary>
        private void UserIgnoreFactoryInstance_ObjectsUpdated(List<UserIgnore> arrObjects)
        {
            var ts = new TypeSafeAsyncThreadSwitcher<List<UserIgnore>>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(UserIgnoreFactoryInstance_ObjectsUpdated, arrObjects);
            else
            {
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    using (var ctx = new ShellDataContext())
                    {
                        foreach (var userIgnore in arrObjects)
                        {
                            // WorkspaceID on the business rule is an object id; the shell row is
                            // found by the resolved workspace's name.
                            var workspace = WorkspaceFactoryInstance.GetObject(userIgnore.WorkspaceID);
                            // First throws when the workspace has no shell row; on Windows there
                            // is no catch, so the batch stops and nothing is saved.
                            var ws = ctx.Workspaces.First(w => w.Name == workspace.Name);

                            // Rows are matched on RegexPattern plus workspace name, so the same
                            // pattern in two workspaces gives two separate rows.
                            var ignore = ctx.Ignores.FirstOrDefault(i => i.Pattern == userIgnore.RegexPattern && i.WorkspaceID == ws.Name);
                            // Setting both fields on an existing row changes nothing; on a new row
                            // it fills the row in.
                            if (userIgnore.Active)
                            {
                                if (ignore == null)
                                {
                                    ignore = new ShellExtension.Data.Ignore();
                                    ctx.Ignores.Add(ignore);
                                }

                                ignore.Pattern = userIgnore.RegexPattern;
                                ignore.WorkspaceID = ws.Name;
                            }
                            else if (ignore != null)
                            {
                                ctx.Ignores.Remove(ignore);
                            }
                            // On Windows the rule's plain Pattern is appended straight to the
                            // mount point with no separator added, and the mount point is also
                            // queued as a drive refresh.
                            var ff = string.Format("{0}{1}", ws.MountPoint, userIgnore.Pattern);

                            RefreshUI(ws.MountPoint, true);
                            RefreshUI(ff);
                        }

                        ctx.SaveChanges();
                    }
                }
                else
                {
                    var ctx = ShellDataContextOSX.Instance;
                    foreach (var userIgnore in arrObjects)
                    {
                        var workspace = WorkspaceFactoryInstance.GetObject(userIgnore.WorkspaceID);
                        var ws = ctx.Workspaces.First(w => w.Name == workspace.Name);

                        var ignore = ctx.Ignores.FirstOrDefault(i => i.Pattern == userIgnore.RegexPattern && i.WorkspaceID == ws.Name);
                        if (userIgnore.Active)
                        {
                            if (ignore == null)
                            {
                                ignore = ctx.Ignores.Create();
                                ctx.Ignores.Add(ignore);
                            }

                            ignore.Pattern = userIgnore.RegexPattern;
                            ignore.WorkspaceID = ws.Name;
                        }
                        else if (ignore != null)
                        {
                            ctx.Ignores.Remove(ignore);
                        }
                        // A RegexPattern without '*' or '?' is treated as one path and refreshed
                        // alone; otherwise the whole mount point is refreshed as a drive, since
                        // any file could match.
                        if (!userIgnore.RegexPattern.Contains('*') && !userIgnore.RegexPattern.Contains('?'))
                        {
                            RefreshUI(String.Format("{0}/{1}", ws.MountPoint, userIgnore.Pattern));
                        }
                        else
                        {
                            RefreshUI(ws.MountPoint, true);
                        }
                    }

                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Removes the ignore rows of deleted user rules from their workspace and queues a refresh
        /// of either the single named path or the whole mount point.
        /// </summary>
        private void UserIgnoreFactoryInstance_ObjectsDeleted(List<UserIgnore> arrObjects)
        {
            var ts = new TypeSafeAsyncThreadSwitcher<List<UserIgnore>>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(UserIgnoreFactoryInstance_ObjectsDeleted, arrObjects);
            else
            {
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    using (var ctx = new ShellDataContext())
                    {
                        foreach (var ui in arrObjects)
                        {
                            var workspace = WorkspaceFactoryInstance.GetObject(ui.WorkspaceID);
                            var ws = ctx.Workspaces.First(w => w.Name == workspace.Name);
                            // Only the ignore rows of the workspace that match the deleted rule
                            // are removed. No rule is added back here.
                            ctx.Ignores.RemoveRange(ctx.Ignores.Where(i => i.WorkspaceID == ws.Name && i.Pattern == ui.RegexPattern));

                            // The wildcard test here checks the plain Pattern, not RegexPattern as
                            // the update handler does on this platform.
                            if (!ui.Pattern.Contains('*') && !ui.Pattern.Contains('?'))
                            {
                                RefreshUI(String.Format("{0}{1}", ws.MountPoint, ui.Pattern));
                            }
                            else
                            {
                                RefreshUI(ws.MountPoint, true);
                            }
                        }

                        ctx.SaveChanges();
                    }
                }
                else
                {
                    var ctx = ShellDataContextOSX.Instance;
                    foreach (var ui in arrObjects)
                    {
                        var workspace = WorkspaceFactoryInstance.GetObject(ui.WorkspaceID);
                        var ws = ctx.Workspaces.First(w => w.Name == workspace.Name);
                        ctx.Ignores.RemoveRange(ctx.Ignores.Where(i => i.WorkspaceID == ws.Name && i.Pattern == ui.RegexPattern));

                        // Same choice on this platform, with a '/' inserted between mount point
                        // and pattern.
                        if (!ui.Pattern.Contains('*') && !ui.Pattern.Contains('?'))
                        {
                            RefreshUI(String.Format("{0}/{1}", ws.MountPoint, ui.Pattern));
                        }
                        else
                        {
                            RefreshUI(ws.MountPoint, true);
                        }
                    }

                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Drops every workspace-scoped ignore row and keeps the system ignores, which have a blank
        /// WorkspaceID.
        /// </summary>
        private void UserIgnoreFactoryInstance_AllObjectsDeleted()
        {
            var ts = new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(UserIgnoreFactoryInstance_AllObjectsDeleted);
            else
            {
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    using (var ctx = new ShellDataContext())
                    {
                        // The test is the inverse of TestSystemIgnore, so system rows seeded by
                        // Init survive. No refresh is queued here.
                        ctx.Ignores.RemoveRange(ctx.Ignores.Where(i => !string.IsNullOrWhiteSpace(i.WorkspaceID)));
                        ctx.SaveChanges();
                    }
                }
                else
                {
                    var ctx = ShellDataContextOSX.Instance;
                    ctx.Ignores.RemoveRange(ctx.Ignores.Where(i => !string.IsNullOrWhiteSpace(i.WorkspaceID)));
                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Mirrors mount state into shell rows. A newly mounted replica gets a workspace row, plus
        /// its active user ignores and current archive events when not server-linked. An unmounted
        /// one has its rows removed. Each replica runs in its own try block.
        /// </summary>
        private void LocalReplicaFactoryInstance_ObjectsUpdated(List<LocalReplica> arrObjects)
        {
            var ts = new TypeSafeAsyncThreadSwitcher<List<LocalReplica>>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(LocalReplicaFactoryInstance_ObjectsUpdated, arrObjects);
            else
            {
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    using (var ctx = new ShellDataContext())
                    {
                        foreach (var localReplica in arrObjects)
                        {
                            // This lookup sits outside the try, so a replica with no workspace
                            // ends the whole batch.
                            Workspace workspace = WorkspaceFactoryInstance.getByLocalReplica(localReplica);
                            try
                            {
                                // A replica that is already mounted and already has a row is left
                                // alone, so repeated updates do not duplicate rows or reset its
                                // status.
                                if (localReplica.Mounted)
                                {
                                    // A new workspace starts InSync; the archive events added next
                                    // give individual paths their own status.
                                    if (!ctx.Workspaces.Any(ws => workspace.Name == ws.Name))
                                    {
                                        var shellWorkspace = ctx.Workspaces.Create();
                                        shellWorkspace.Name = workspace.Name;
                                        shellWorkspace.WorkspaceStatus = Status.InSync;
                                        shellWorkspace.MountPoint = localReplica.CurrentPath;
                                        ctx.Workspaces.Add(shellWorkspace);

                                        // The workspace row is committed before its ignore and
                                        // path rows are added, so it exists in the database when
                                        // they name it.
                                        ctx.SaveChanges();

                                        // Direct-link workspaces get neither user ignores nor path
                                        // rows, matching the archive handlers that skip them.
                                        if (!localReplica.DirectServerLink)
                                        {
                                            ctx.Ignores.AddRange(UserIgnoreFactoryInstance.getActiveForWorkspace(workspace.Name)
                                                .Select(ui => new ShellExtension.Data.Ignore
                                                {
                                                    Pattern = ui.RegexPattern,
                                                    WorkspaceID = shellWorkspace.Name
                                                }));

                                            // Without a running replica for the workspace no path
                                            // rows are seeded; later archive events fill them in.
                                            var replica = ReplicaManager.Get(workspace.Name);
                                            if (replica != null)
                                            {
                                                // GetNewEvents supplies paths with pending changes;
                                                // their status strings are converted the same way as
                                                // in ArchiveEvent_eventsUpdated, and a parse failure
                                                // skips the whole seeding through the catch below.
                                                ctx.PathStatuses.AddRange(replica.Archive.GetNewEvents().Select(sp =>
                                                    new PathStatus
                                                    {
                                                        SyncPath = sp.Path,
                                                        SyncPathStatus = GetStatusFrom((SyncLib.SyncStatus)Enum.Parse(typeof(SyncLib.SyncStatus), sp.SyncStatus), sp),
                                                        WorkspaceID = shellWorkspace.Name
                                                    }));

                                                ctx.SaveChanges();
                                            }
                                        }

                                        // The new mount point is queued as a drive refresh so its
                                        // overlay appears.
                                        RefreshUI(shellWorkspace.MountPoint, true);
                                    }
                                }
                                else
                                {
                                    // Unmounting removes the workspace row together with the
                                    // ignore and path rows that name it.
                                    ctx.Workspaces.RemoveRange(ctx.Workspaces.Where(ws => workspace.Name == ws.Name));
                                    ctx.Ignores.RemoveRange(ctx.Ignores.Where(i => i.WorkspaceID == workspace.Name));
                                    ctx.PathStatuses.RemoveRange(ctx.PathStatuses.Where(ps => ps.WorkspaceID == workspace.Name));
                                }
                            }
                            catch
                            {
                                // no action needed
                            }
                        }

                        ctx.SaveChanges();
                    }
                }
                else
                {
                    var ctx = ShellDataContextOSX.Instance; 
                    foreach (var localReplica in arrObjects)
                    {
                        Workspace workspace = WorkspaceFactoryInstance.getByLocalReplica(localReplica);
                        try
                        {
                            if (localReplica.Mounted)
                            {
                                // Same creation on the shared context, which is saved only once,
                                // after the loop.
                                if (!ctx.Workspaces.Any(ws => workspace.Name == ws.Name))
                                {
                                    var shellWorkspace = ctx.Workspaces.Create();
                                    shellWorkspace.Name = workspace.Name;
                                    shellWorkspace.WorkspaceStatus = Status.InSync;
                                    shellWorkspace.MountPoint = localReplica.CurrentPath;
                                    ctx.Workspaces.Add(shellWorkspace);
                                    shellWorkspace = ctx.Workspaces.Single(ws => workspace.Name == ws.Name);

                                    // Ignore and path rows are seeded only for workspaces without
                                    // a direct server link.
                                    if (!localReplica.DirectServerLink)
                                    {
                                        ctx.Ignores.AddRange(UserIgnoreFactoryInstance.getActiveForWorkspace(workspace.Name)
                                            .Select(ui => new ShellExtension.Data.Ignore
                                            {
                                                Pattern = ui.RegexPattern,
                                                WorkspaceID = shellWorkspace.Name
                                            }));

                                        var replica = ReplicaManager.Get(workspace.Name);
                                        if (replica != null)
                                            ctx.PathStatuses.AddRange(replica.Archive.GetNewEvents().Select(sp =>
                                                new PathStatus
                                                {
                                                    SyncPath = sp.Path,
                                                    SyncPathStatus = GetStatusFrom((SyncLib.SyncStatus)Enum.Parse(typeof(SyncLib.SyncStatus), sp.SyncStatus), sp),
                                                    WorkspaceID = shellWorkspace.Name
                                                }));
                                    }

                                    RefreshUI(shellWorkspace.MountPoint, true);
                                }
                            }
                            else
                            {
                                // Removes each matching row one at a time; the Windows branch uses
                                // RemoveRange for the same effect.
                                ctx.Workspaces.Where(ws => workspace.Name == ws.Name).ToList().ForEach(ws => ctx.Workspaces.Remove(ws));
                                ctx.Ignores.RemoveRange(ctx.Ignores.Where(i => i.WorkspaceID == workspace.Name));
                                ctx.PathStatuses.RemoveRange(ctx.PathStatuses.Where(ps => ps.WorkspaceID == workspace.Name));
                            }
                        }
                        catch
                        {
                            // no action needed
                        }
                    }

                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Copies each mounted, non-direct-link workspace's sync state into its shell row as a
        /// converted status. A drive refresh is queued only when the status actually changes.
        /// </summary>
        private void WorkspaceFactoryInstance_ObjectsUpdated(List<Workspace> arrObjects)
        {
            var ts = new TypeSafeAsyncThreadSwitcher<List<Workspace>>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(WorkspaceFactoryInstance_ObjectsUpdated, arrObjects);
            else
            {
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    using (var ctx = new ShellDataContext())
                    {
                        foreach (var workspace in arrObjects)
                        {
                            try
                            {
                                // Workspaces without a shell row are skipped first, before the
                                // replica lookup.
                                if (ctx.Workspaces.Any(ws => workspace.Name == ws.Name) && !LocalReplicaFactoryInstance.getByWorkspace(workspace).DirectServerLink)
                                {
                                    var shellWorkspace = ctx.Workspaces.SingleOrDefault(ws => workspace.Name == ws.Name);
                                    if (shellWorkspace != null)
                                    {
                                        // ConvertStatus folds the engine's SyncState into the
                                        // smaller set of overlay statuses.
                                        var status = ConvertStatus(workspace.SyncStatus);

                                        if (shellWorkspace.WorkspaceStatus != status)
                                        {
                                            shellWorkspace.WorkspaceStatus = status;
                                            // Reaching InSync ends the fresh-import phase set by
                                            // MarkAsFreshImport; this happens only on Windows.
                                            if (shellWorkspace.IsFreshImport && status == Status.InSync)
                                            {
                                                shellWorkspace.IsFreshImport = false;
                                            }

                                            RefreshUI(shellWorkspace.MountPoint, true);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                log.Warn(string.Format("Error occured {0}", ex.Message));
                            }

                            // The save runs once per workspace in the list, so each change is
                            // committed and refreshes are flushed before the next workspace.
                            ctx.SaveChanges();
                        }
                    }
                }
                else
                {
                    var ctx = ShellDataContextOSX.Instance; 
                    foreach (var workspace in arrObjects)
                    {
                        try
                        {
                            if (ctx.Workspaces.Any(ws => workspace.Name == ws.Name) && !LocalReplicaFactoryInstance.getByWorkspace(workspace).DirectServerLink)
                            {
                                var shellWorkspace = ctx.Workspaces.SingleOrDefault(ws => workspace.Name == ws.Name);
                                if (shellWorkspace != null)
                                {
                                    var status = ConvertStatus(workspace.SyncStatus);

                                    if (shellWorkspace.WorkspaceStatus != status)
                                    {
                                        shellWorkspace.WorkspaceStatus = status;
                                        RefreshUI(shellWorkspace.MountPoint, true);
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // no action needed
                        }

                        ctx.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes shell workspace rows for the removed workspaces by name and requests a global
        /// refresh. Ignore and path rows naming them are not touched here.
        /// </summary>
        private void WorkspaceFactoryInstance_ObjectsDeleted(List<Workspace> arrObjects)
        {
            var ts = new TypeSafeAsyncThreadSwitcher<List<Workspace>>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(WorkspaceFactoryInstance_ObjectsDeleted, arrObjects);
            else
            {
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    using (var ctx = new ShellDataContext())
                    {
                        // The names are copied into a list first, so the Contains filter compares
                        // plain strings.
                        var workspaceNames = arrObjects.Select(ws => ws.Name).ToList();
                        ctx.Workspaces.RemoveRange(ctx.Workspaces.Where(ws => workspaceNames.Contains(ws.Name)));
                        ctx.SaveChanges();
                    }
                }
                else
                {
                    var ctx = ShellDataContextOSX.Instance;
                    var workspaceNames = arrObjects.Select(ws => ws.Name).ToList();
                    ctx.Workspaces.RemoveRange(ctx.Workspaces.Where(ws => workspaceNames.Contains(ws.Name)));
                    ctx.SaveChanges();
                }

                // A null path sets the global flag, which _changesSaved acts on at the next flush.
                RefreshUI(null, false);
            }
        }

        /// <summary>
        /// Releases the whole shell context through CleanUp when every workspace is gone, then
        /// requests a global refresh.
        /// </summary>
        private void WorkspaceFactoryInstance_AllObjectsDeleted()
        {
            var ts = new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(WorkspaceFactoryInstance_AllObjectsDeleted);
            else
            {
                // No rows are removed here; clearing is left to CleanUp, and the global flag is
                // sent with the next save.
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                    ShellDataContext.CleanUp();
                else
                    ShellDataContextOSX.CleanUp();

                RefreshUI(null, false);
            }
        }

        /// <summary>
        /// Adds a system ignore row for each updated system pattern not already stored with a blank
        /// WorkspaceID, then requests a global refresh. Rows for old patterns are not removed here.
        /// </summary>
        private void SystemIgnoreFactoryInstance_ObjectsUpdated(List<SystemIgnore> arrObjects)
        {
            var ts = new TypeSafeAsyncThreadSwitcher<List<SystemIgnore>>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(SystemIgnoreFactoryInstance_ObjectsUpdated, arrObjects);
            else
            {
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    using (var ctx = new ShellDataContext())
                    {
                        // Where is given a method group, so the filter runs in memory over the
                        // enumerated rows and is re-evaluated on each Any call below.
                        var ignores = ctx.Ignores.Where(TestSystemIgnore);
                        foreach (var systemIgnore in arrObjects)
                        {
                            // Rows added here get no WorkspaceID, which TestSystemIgnore treats
                            // like the empty string Init uses.
                            if (!ignores.Any(si => si.Pattern == systemIgnore.FSWatcherPattern))
                                ctx.Ignores.Add(new ShellExtension.Data.Ignore { Pattern = systemIgnore.FSWatcherPattern });
                        }
                        ctx.SaveChanges();
                    }
                }
                else
                {
                    var ctx = ShellDataContextOSX.Instance;
                    var ignores = ctx.Ignores.Where(TestSystemIgnore);
                    foreach (var systemIgnore in arrObjects)
                    {
                        if (!ignores.Any(si => si.Pattern == systemIgnore.FSWatcherPattern))
                            ctx.Ignores.Add(new ShellExtension.Data.Ignore { Pattern = systemIgnore.FSWatcherPattern });
                    }
                    ctx.SaveChanges();
                }

                RefreshUI(null, false);
            }
        }

        /// <summary>
        /// Removes system ignore rows whose pattern matches a deleted rule's FSWatcherPattern;
        /// workspace rows with the same pattern are kept. A global refresh is then requested.
        /// </summary>
        private void SystemIgnoreFactoryInstance_ObjectsDeleted(List<SystemIgnore> arrObjects)
        {
            var ts = new TypeSafeAsyncThreadSwitcher<List<SystemIgnore>>(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(SystemIgnoreFactoryInstance_ObjectsDeleted, arrObjects);
            else
            {
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    using (var ctx = new ShellDataContext())
                    {
                        // Deleted rules are reduced to their patterns first, and each
                        // blank-workspace row with one of those patterns is removed.
                        var ignores = arrObjects.Select(si => si.FSWatcherPattern).ToList();
                        ctx.Ignores.RemoveRange(ctx.Ignores.Where(TestSystemIgnore).Where(i => ignores.Contains(i.Pattern)));
                        ctx.SaveChanges();
                    }
                }
                else
                {
                    var ctx = ShellDataContextOSX.Instance;
                    var ignores = arrObjects.Select(si => si.FSWatcherPattern).ToList();
                    ctx.Ignores.RemoveRange(ctx.Ignores.Where(TestSystemIgnore).Where(i => ignores.Contains(i.Pattern)));
                    ctx.SaveChanges();
                }

                RefreshUI(null, false);
            }
        }

        /// <summary>
        /// Removes every system ignore row, keeps user ignores, and requests a global refresh.
        /// </summary>
        private void SystemIgnoreFactoryInstance_AllObjectsDeleted()
        {
            var ts = new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(SystemIgnoreFactoryInstance_AllObjectsDeleted);
            else
            {
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    using (var ctx = new ShellDataContext())
                    {
                        // TestSystemIgnore selects exactly the rows that
                        // UserIgnoreFactoryInstance_AllObjectsDeleted keeps, so the two handlers
                        // split the table between them.
                        ctx.Ignores.RemoveRange(ctx.Ignores.Where(TestSystemIgnore));
                        ctx.SaveChanges();
                    }
                }
                else
                {
                    var ctx = ShellDataContextOSX.Instance;
                    ctx.Ignores.RemoveRange(ctx.Ignores.Where(TestSystemIgnore));
                    ctx.SaveChanges();
                }

                RefreshUI(null, false);
            }
        }

        private void SyncPathFactoryInstance_AllObjectsDeleted()
        {
            var ts = new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.ShellSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(SyncPathFactoryInstance_AllObjectsDeleted);
            else
            {
                if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Windows)
                {
                    using (var ctx = new ShellDataContext())
                    {
                        @ctx.PathStatuses.RemoveRange(ctx.PathStatuses);
                        ctx.SaveChanges();
                    }
                }
                else
                {
                    var ctx = ShellDataContextOSX.Instance;
                    ctx.PathStatuses.RemoveRange(ctx.PathStatuses);
                    ctx.SaveChanges();
                }

                RefreshUI(null, false);
            }
        }

        /// <summary>
        /// Maps the engine's workspace SyncState to the overlay Status by the case list below;
        /// names on the two sides do not always pair up, so check the list before relying on one.
        /// </summary>
        private Status ConvertStatus(SyncState syncStatus)
        {
            switch (syncStatus)
            {
                case SyncState.Stopped: return Status.NotConnected;
                case SyncState.InSync: return Status.InSync;
                case SyncState.Error: return Status.PendingSync;
                case SyncState.LoggedOut: return Status.SyncError;
                case SyncState.LicenseNotValid: return Status.Licenses;
                case SyncState.QuotaExceeded: return Status.QuotaExceeded;
                case SyncState.Pending: return Status.Pending;
                case SyncState.Paused: return Status.Pause;
                case SyncState.Syncing: return Status.Syncing;
                case SyncState.Initializing: return Status.Refreshing;
                case SyncState.WaitingForSign: return Status.SyncProblems;
                case SyncState.Disconnected: return Status.Disconnected;
                case SyncState.Connecting: return Status.Connecting;
            }
            // Any state not listed, including values added to SyncState later, shows as InSync.
            return Status.InSync;
        }


        /// <summary>
        /// Turns a per-path archive status into an overlay status: Syncing stays Syncing, Pending
        /// becomes PendingSync, and every other value is decided by whether a sync problem is
        /// registered for the path.
        /// </summary>
        private Status GetStatusFrom(SyncLib.SyncStatus state, Event evnt)
        {
            switch (state)
            {
                case SyncLib.SyncStatus.Syncing: return Status.Syncing;
                case SyncLib.SyncStatus.Pending: return Status.PendingSync;
                default:
                    // Covers every state not named above, so the result depends on the problem
                    // registry rather than on the state itself.
                    return GetstatusFromSyncProblem(evnt);
            }
        }

        /// <summary>
        /// Returns SyncProblems when the problem manager has an entry for the event's path, and
        /// Pending otherwise.
        /// </summary>
        private Status GetstatusFromSyncProblem(Event evnt)
        {
            var syncProblem = SyncProblemManager.GetBySyncPath(evnt);
            if (syncProblem != null)
                return Status.SyncProblems;
            else
                return Status.Pending;
        }

        /// <summary>
        /// A blank WorkspaceID (null, empty or whitespace) marks a system ignore; rows with any
        /// workspace name are user ignores.
        /// </summary>
        private bool TestSystemIgnore(ShellExtension.Data.Ignore ignore)
        {
            return string.IsNullOrWhiteSpace(ignore.WorkspaceID);
        }

        /// <summary>
        /// Dispatches context-menu commands from the shell extension to forms, workspace actions
        /// and ignore edits. Any exception is logged, and unknown command types do nothing.
        /// </summary>
        private void IpcListener_ipcContextEvent(object sender, ContextEventArguments e)
        {
            // Unlike the database handlers, this one switches to the main thread, since the
            // commands open forms and message boxes.
            var ts = new TypeSafeAsyncThreadSwitcher<object, ContextEventArguments>(ThreadSwitcherFactory.MainSwitcher);
            if (ts.SwitchRequired)
                ts.runAsync(IpcListener_ipcContextEvent, sender, e);
            else
            {
                try
                {
                    // CopyLink, Connect, Disconnect and Sync resolve their target from the clicked
                    // path; a path that does not exist makes IsFolder or the lookup throw, and the
                    // catch logs it.
                    switch (e.Type)
                    {
                        case ContextEventType.CopyLink:
                            // A folder gets a folder-link form and a file gets a file form;
                            // CopyLink tests the path itself through IsFolder, while WidgetHtml
                            // and invites use ShellExtensionTask.IsFolder.
                            if (IsFolder(e.Path))
                                GUIManager.show(new FolderLinkFormInfo(e.Path));
                            else
                                GUIManager.show(new PrideRiaFormInfo(e.Path));
                            break;

                        case ContextEventType.Notification:
                            GUIManager.show(new SetNotificationFormInfo(e.Path));
                            break;

                        case ContextEventType.ShareFolder:
                            HandleInvite(e.Path);
                            break;

                        case ContextEventType.GetLink:
                            HandleGetLink(e.Path);
                            break;

                        case ContextEventType.WidgetHtml:
                            // Widgets apply only to folders; a file gets a localized message box
                            // instead.
                            if (ShellExtensionTask.IsFolder(e.Path))
                                GUIManager.show(new GetWidgetFormInfo(e.Path));
                            else
                                MessageBox.show(LocalizedStrings.ServicesWidgetOnFile, BelnoZo.Branding.Properties.Branding.AppDisplayName, MessageBoxButtons.OK);
                            break;

                        // The workspace is found from the clicked file path, so any path inside a
                        // mount acts on that workspace.
                        case ContextEventType.Connect:
                            var wsConnect = WorkspaceFactory.getInstance().getByFilePath(e.Path);
                            WorkspaceTask.getInstance().Connect(wsConnect);
                            break;

                        case ContextEventType.Disconnect:
                            var wsDisconnect = WorkspaceFactory.getInstance().getByFilePath(e.Path);
                            WorkspaceTask.getInstance().Disconnect(wsDisconnect, SyncState.Disconnected);
                            break;

                        // Starts a sync of the workspace that contains the clicked path.
                        case ContextEventType.Sync:
                            Syncer.sync(WorkspaceFactory.getInstance().getByFilePath(e.Path));
                            break;

                        case ContextEventType.CreateSharedFolder:
                            GUIManager.show(new CreateDirectoryFormInfo(e.Path));
                            break;

                        case ContextEventType.SyncProblemHandler:
                            GUIManager.show(new SyncProblemHandlerFormInfo());
                            break;

                        case ContextEventType.Ignore:
                            HandleIgnore(e.Path);
                            break;

                        case ContextEventType.RemoveIgnore:
                            HandleRemoveIgnore(e.Path);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Context event crashed", ex);
                }
            }
        }

        /// <summary>
        /// Opens the guest-invite form for a folder, with the folder given relative to its replica
        /// root; a file gets a message box instead.
        /// </summary>
        private static void HandleInvite(string path)
        {
            // On Linux the path arrives with backslash escapes. A temporary marker protects
            // escaped backslashes: "\\" becomes one "\", and every other lone "\" is dropped, so
            // "My\ Folder" becomes "My Folder".
            if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Linux)
            {
                if (!string.IsNullOrEmpty(path))
                {
                    path = path.Replace(@"\\", "~+-+~");
                    path = path.Replace(@"\", "");
                    path = path.Replace("~+-+~", @"\");
                }
            }

            if (ShellExtensionTask.IsFolder(path))
            {

                // The workspace is found from the path, and its local replica supplies the root to
                // strip.
                var workspace = WorkspaceFactory.getInstance().getByPath(path);
                var localReplica = LocalReplicaFactory.getInstance().getByWorkspace(workspace);
                // Assumes the path lies under CurrentPath. Example: root "/home/u/WS" and path
                // "/home/u/WS/team" leave "/team".
                path = path.Substring(localReplica.CurrentPath.Length);

                // One leading separator of either kind is removed, so "/team" becomes "team"; the
                // root folder itself becomes an empty string.
                if (path.StartsWith(@"\") || path.StartsWith(@"/"))
                    path = path.Substring(1) ?? "";

                GUIManager.show(new InviteNewGuestFormInfo(workspace, path));
            }
            else
            {
                MessageBox.show(LocalizedStrings.ServicesInviteOnFile, BelnoZo.Branding.Properties.Branding.AppDisplayName, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Opens the link form for a path, first unescaping Linux paths in the same way as
        /// HandleInvite.
        /// </summary>
        private static void HandleGetLink(string path)
        {
            if (CurrentEnvironment.Platform == Utilities.Environment.OSPlatform.Linux)
            {
                if (!string.IsNullOrEmpty(path))
                {
                    path = path.Replace(@"\\", "~+-+~");
                    path = path.Replace(@"\", "");
                    path = path.Replace("~+-+~", @"\");
                }
            }

            // Turned on before the form opens, so any proxy challenge during link creation asks
            // the user for credentials.
            Settings.AskProxyCredentials = true;
            GUIManager.show(new GetLinkFormInfo(path));
        }

        /// <summary>
        /// Adds the clicked path to the user ignore list as a path rule; the factory's update
        /// events then bring the change into the shell database.
        /// </summary>
        private static void HandleIgnore(string path)
        {
            UserIgnoreFactory.getInstance().AddToIgnoreList(path, UserIgnoreType.Path);
        }

        /// <summary>
        /// Removes the path's rule through the factory; the shell rows follow through the factory's
        /// events.
        /// </summary>
        private static void HandleRemoveIgnore(string pPath)
        {
            UserIgnoreFactory.getInstance().RemoveFromIgnoreList(pPath);
        }

        /// <summary>
        /// Tests the Directory attribute of the path on disk; File.GetAttributes throws for a path
        /// that does not exist, and the context-event catch logs that.
        /// </summary>
        private static bool IsFolder(string path)
        {
            return (File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory;
        }
    }
}
