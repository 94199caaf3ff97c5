/*
 * Mirrors workspace sync state, per-path overlay statuses, ignore patterns and shell settings into
 * a shell database, using a fresh ShellDataContext per call on Windows and the shared
 * ShellDataContextOSX.Instance on other platforms. The constructor runs the platform's Init and
 * then SetIgnores, so the ignore table is brought up to date as soon as a writer exists.
 * SetPathStatusAsync serialises its Windows work with a static semaphore, deleting rows for
 * in-sync or overlay-free paths and upserting the rest. UpdateWorkspace, RemoveWorkspace and
 * MarkAsFreshImport share an instance lock. Most methods swallow exceptions, so a failed write
 * gives the caller no signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using BelnoZo.Business;
using ShellExtension.Data;
using Shell.Overlay;
using DaldeNor;
using Status = ShellExtension.Data.Status;
using Workspace = BelnoZo.Business.Workspace;

namespace Shell
{
    /// <summary>
    /// Keeps no data of its own; each method checks the platform on every call to choose between
    /// the Windows context and the shared non-Windows instance.
    /// </summary>
    internal class DBWriter
    {
        /// <summary>
        /// Serialises UpdateWorkspace, RemoveWorkspace and MarkAsFreshImport on this instance only;
        /// UpdateSetting and UpdateMountPoint don't take it, and two DBWriter instances would not
        /// block each other.
        /// </summary>
        readonly object updatWorkspaceLock = new object();

        /// <summary>
        /// Initialises the store for the current platform; only the Windows branch writes the
        /// AllowFolderSync row, and SetIgnores then runs on both.
        /// </summary>
        public DBWriter()
        {
            if (DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Win)
            {
                ShellDataContext.Init(Settings.ShellDBPath, Settings.ShellDBCreateScriptPath);
                using var context = new ShellDataContext();
                // This adds the AllowFolderSync row when it is missing, or refreshes its value. UpdateSetting only
                // edits an existing row and never creates one.
                var existingSetting = context.ShellSetting.FirstOrDefault(s => s.Name == "AllowFolderSync");
                if (existingSetting == null)
                {
                    context.ShellSetting.Add(new ShellSetting() { Name = "AllowFolderSync", Value = Settings.AllowFolderSync.ToString() });
                }
                else
                {
                    existingSetting.Value = Settings.AllowFolderSync.ToString();
                }
                // One save covers both the insert and the edit case.
                context.SaveChanges();
            }
            else
            {
                // On non-Windows platforms only Init runs here; no AllowFolderSync row is written
                // by the constructor.
                Utilities.ShellDataContextOSX.Init(Settings.ShellDBPath, Settings.ShellDBCreateScriptPath);
            }
            // Exceptions from collecting user ignores escape SetIgnores's try, so they surface
            // from the constructor.
            SetIgnores();
        }

        /// <summary>
        /// Static, so it is shared by every DBWriter, unlike updatWorkspaceLock; a count of 1 makes
        /// it a mutex that, unlike lock, can be held across awaits.
        /// </summary>
        private static readonly SemaphoreSlim PathStatusSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Paths mapped to InSync or None lose their row and every other overlay is upserted, all
        /// keyed by workspace name and path. An unknown workspace writes nothing. Each statement
        /// commits on its own, so cancellation or an exception partway leaves earlier deletes and
        /// upserts in place.
        /// </summary>
        internal async Task SetPathStatusAsync(Workspace workspace, IReadOnlyDictionary<string, Shell.Overlay.Overlay> statuses, CancellationToken ct = default)
        {
            if (DaldeNor.CurrentEnvironment.Platform != DaldeNor.OSPlatform.Win)
            {
                // The non-Windows path is synchronous, does not take the semaphore and swallows
                // its own errors.
                SetPathStatusOsxFallback(workspace, statuses);
                return;
            }

            // Guard the shared PathStatus table from concurrent read/write.
            await PathStatusSemaphore.WaitAsync(ct).ConfigureAwait(false);
            // The wait sits before the try, so a cancelled wait never releases a slot it did not
            // take.
            try
            {
                // A new context per call, disposed when the method ends.
                using var ctx = new ShellDataContext();

                var wsName = workspace.Name;
                // AsNoTracking keeps this existence check out of the change tracker; the
                // PathStatus WorkspaceID column holds the workspace name.
                var wsExists = await ctx.Workspace.AsNoTracking()
                    .AnyAsync(w => w.Name == wsName, ct)
                    .ConfigureAwait(false);
                if (!wsExists)
                {
                    // Returning inside the try still runs the finally, so the semaphore is
                    // released.
                    return;
                }

                // Remove sync / non-overlay paths: no row = no overlay icon.
                var pathsToDelete = statuses
                    .Where(kv => kv.Value == Shell.Overlay.Overlay.InSync || kv.Value == Shell.Overlay.Overlay.None)
                    .Select(kv => kv.Key)
                    .Where(p => !string.IsNullOrWhiteSpace(p))
                    .Distinct(StringComparer.Ordinal)
                    .ToArray();

                // Skips the database call entirely when nothing is to be deleted.
                if (pathsToDelete.Length > 0)
                {
                    await DeletePathStatusesAsync(ctx, wsName, pathsToDelete, ct).ConfigureAwait(false);
                }

                // Dictionary keys are unique, so no path can be both deleted above and upserted
                // here.
                foreach (var kvp in statuses)
                {
                    var path = kvp.Key;
                    var overlay = kvp.Value;

                    if (string.IsNullOrWhiteSpace(path) ||
                        overlay == Shell.Overlay.Overlay.InSync ||
                        overlay == Shell.Overlay.Overlay.None)
                    {
                        continue;
                    }

                    // The overlay is matched to Status by name; a name missing from Status makes
                    // Enum.Parse throw, which reaches the caller after the finally releases the
                    // semaphore.
                    var status = (Status)Enum.Parse(typeof(Status), overlay.ToString());

                    // Single SQL statement: no EF change tracker, no separate SaveChanges round-trip.
                    await ctx.Database.ExecuteSqlInterpolatedAsync($@"
                            INSERT INTO PathStatus (WorkspaceID, SyncPath, SyncPathStatus)
                            VALUES ({wsName}, {path}, {status})
                            ON CONFLICT(WorkspaceID, SyncPath)
                            DO UPDATE SET SyncPathStatus = excluded.SyncPathStatus;
                            ", ct).ConfigureAwait(false);
                }
            }
            finally
            {
                // Runs on every exit: normal end, early return, cancellation or a failed
                // statement.
                PathStatusSemaphore.Release();
            }
        }

        /// <summary>
        /// Builds one DELETE per batch with {0} for the workspace and {1}..{n} for the paths; EF
        /// Core turns these format placeholders into parameters. Example: a batch of 3 gives "IN
        /// ({1},{2},{3})" with args [workspaceId, p1, p2, p3].
        /// </summary>
        private static async Task DeletePathStatusesAsync(ShellDataContext ctx, string workspaceId, string[] paths, CancellationToken ct)
        {
            // SQLite parameter limit ~999; chunk well below to stay safe.
            const int chunk = 200;
            // Example: 450 paths give offsets 0, 200 and 400 with batches of 200, 200 and 50, each
            // using batch size plus one parameters.
            for (int offset = 0; offset < paths.Length; offset += chunk)
            {
                var batch = paths.Skip(offset).Take(chunk).ToArray();
                if (batch.Length == 0)
                {
                    continue;
                }

                // The tripled braces escape to literal braces, so i = 0 yields "{1}".
                var placeholders = string.Join(",", Enumerable.Range(0, batch.Length).Select(i => $"{{{i + 1}}}"));
                var sql = "DELETE FROM PathStatus WHERE WorkspaceID = {0} AND SyncPath IN (" + placeholders + ")";
                var args = new object[batch.Length + 1];
                args[0] = workspaceId;
                for (int i = 0; i < batch.Length; i++)
                {
                    args[i + 1] = batch[i];
                }

                await ctx.Database.ExecuteSqlRawAsync(sql, args, ct).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Works on the shared non-Windows instance and saves once at the end; any exception,
        /// including a failed save, is swallowed. Unlike the Windows path, blank paths are not
        /// filtered out.
        /// </summary>
        private void SetPathStatusOsxFallback(Workspace workspace, IReadOnlyDictionary<string, Shell.Overlay.Overlay> statuses)
        {
            try
            {
                var ctx = Utilities.ShellDataContextOSX.Instance;
                // SingleOrDefault throws on duplicate workspace names; the catch then drops the
                // whole update.
                ShellExtension.Data.Workspace objShellWS = ctx.Workspaces.SingleOrDefault(ws => ws.Name == workspace.Name);
                if (objShellWS == null)
                {
                    return;
                }

                // Deferred; it is evaluated when the removal query below runs.
                var pathsToDelete = statuses.Where(s => s.Value == Shell.Overlay.Overlay.InSync || s.Value == Shell.Overlay.Overlay.None).Select(x => x.Key);
                var existingToRemove = ctx.PathStatuses.Where(ps => ps.WorkspaceID == objShellWS.Name && pathsToDelete.Contains(ps.SyncPath));
                ctx.PathStatuses.RemoveRange(existingToRemove);

                // Except compares whole key/value pairs, leaving every entry whose overlay is
                // neither InSync nor None.
                var pathsToAddOrUpdate = statuses.Except(statuses.Where(s => s.Value == Shell.Overlay.Overlay.InSync || s.Value == Shell.Overlay.Overlay.None)).Select(x => x.Key);
                var existingToUpdate = ctx.PathStatuses.Where(ps => ps.WorkspaceID == objShellWS.Name && pathsToAddOrUpdate.Contains(ps.SyncPath));
                // Also deferred, so it is evaluated by the Except in the add loop; changing
                // SyncPathStatus does not change which rows it matches.
                var existingSyncPaths = existingToUpdate.Select(ps => ps.SyncPath);
                foreach (var ps in existingToUpdate)
                {
                    // Each matched row was selected by a key of statuses, so the indexer finds its
                    // overlay.
                    ps.SyncPathStatus = (Status)Enum.Parse(typeof(Status), statuses[ps.SyncPath].ToString());
                }

                // Paths with no existing row for this workspace get a new row.
                foreach (var syncPath in pathsToAddOrUpdate.Except(existingSyncPaths))
                {
                    var ps = ctx.PathStatuses.Create();
                    ps.WorkspaceID = objShellWS.Name;
                    ps.SyncPath = syncPath;
                    ps.SyncPathStatus = (Status)Enum.Parse(typeof(Status), statuses[syncPath].ToString());
                    ctx.PathStatuses.Add(ps);
                }

                // One save commits the removals, updates and additions together.
                ctx.SaveChanges();
            }
            catch { }
        }

        /// <summary>
        /// Brings the Ignore table in line with the system patterns and the users' active ignores.
        /// Candidates are system patterns stored with an empty WorkspaceID plus active user ignores
        /// of workspaces without a direct server link; a candidate is added only if its pattern is
        /// stored under no workspace. Stored workspace-scoped rows outside the active list are
        /// removed. Global rows are never removed here.
        /// </summary>
        internal void SetIgnores()
        {
            var lstNewIgnores = new List<ShellExtension.Data.Ignore>();
            var lstOldIgnores = new List<ShellExtension.Data.Ignore>();
            var lstUserIgnores = new List<Ignores.IUserIgnore>();

            foreach (var vault in VaultManager.GetAll())
            {
                lstUserIgnores.AddRange(vault.Ignores.GetUserIgnores());
            }

            lstUserIgnores.ForEach(ui =>
            {
                if (ui.Active)
                {
                    // The workspace and replica are resolved per ignore; a null replica would
                    // throw outside the try below.
                    var ws = WorkspaceFactory.getInstance().GetObject(ui.WorkspaceID);
                    var localReplica = LocalReplicaFactory.getInstance().getByWorkspace(ws);
                    // Active ignores of direct-server-link workspaces are kept out of the add
                    // list, yet they still appear in lst below, so their stored rows are not
                    // removed.
                    if (!localReplica.DirectServerLink)
                    {
                        lstNewIgnores.Add(new ShellExtension.Data.Ignore() { Pattern = ui.GetRegexPattern(), WorkspaceID = ws.Name });
                    }
                }
                else
                {
                    var ws = WorkspaceFactory.getInstance().GetObject(ui.WorkspaceID);
                    _ = LocalReplicaFactory.getInstance().getByWorkspace(ws).DirectServerLink;
                }
            });
            // Only the database work is guarded; everything above runs unprotected.
            try
            {
                if (DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Win)
                {
                    using var ctx = new ShellDataContext();
                    // A snapshot of every stored row, used for all the pattern comparisons below.
                    var existingIgnores = ctx.Ignore.ToList();

                    // Distinct system watcher patterns become global rows with an empty
                    // WorkspaceID.
                    var globalLst = Client.Ignores.SystemIgnoresProvider.GetAll()
                        .Select(si => si.FSWatcherPattern)
                        .Distinct()
                        .Select(pt => new ShellExtension.Data.Ignore { Pattern = pt, WorkspaceID = "" })
                        .ToList();

                    var lst = lstUserIgnores.Where(i => i.Active)
                        .Select(i => new ShellExtension.Data.Ignore(WorkspaceFactory.getInstance().GetObject(i.WorkspaceID).Name, i.GetRegexPattern()))
                        .ToList();

                    // Only rows with a WorkspaceID can become stale; which rows stay depends on
                    // how Ignore defines equality for Except.
                    var oldLst = existingIgnores.Where(ei => !String.IsNullOrEmpty(ei.WorkspaceID)).Except(lst).ToList();
                    lstOldIgnores.AddRange(oldLst);

                    globalLst.AddRange(lstNewIgnores);
                    // Patterns are compared alone, so a pattern stored for any workspace, or
                    // globally, is not added again.
                    globalLst.RemoveAll(i => existingIgnores.Any(ei => ei.Pattern.Equals(i.Pattern)));
                    // A pattern queued for removal is not also added, so it is not deleted and
                    // re-added in one save.
                    globalLst.RemoveAll(i => lstOldIgnores.Any(ei => ei.Pattern.Equals(i.Pattern)));
                    // Keeps only removals whose pattern is actually stored.
                    lstOldIgnores.RemoveAll(oi => !existingIgnores.Any(ei => ei.Pattern.Equals(oi.Pattern)));

                    ctx.Ignore.AddRange(globalLst);
                    ctx.Ignore.RemoveRange(lstOldIgnores);

                    // One save applies the additions and removals; any failure is swallowed by the
                    // catch below.
                    ctx.SaveChanges();
                }
                else
                {
                    // Same algorithm as the Windows branch, run against the shared instance and
                    // its Ignores set.
                    var ctx = Utilities.ShellDataContextOSX.Instance;

                    var existingIgnores = ctx.Ignores.ToList();

                    var globalLst = Client.Ignores.SystemIgnoresProvider.GetAll()
                        .Select(si => si.FSWatcherPattern)
                        .Distinct()
                        .Select(pt => new ShellExtension.Data.Ignore { Pattern = pt, WorkspaceID = "" })
                        .ToList();

                    var lst = lstUserIgnores.Where(i => i.Active)
                        .Select(i => new ShellExtension.Data.Ignore(WorkspaceFactory.getInstance().GetObject(i.WorkspaceID).Name, i.GetRegexPattern()))
                        .ToList();

                    var oldLst = existingIgnores.Where(ei => !String.IsNullOrEmpty(ei.WorkspaceID)).Except(lst).ToList();
                    lstOldIgnores.AddRange(oldLst);

                    globalLst.AddRange(lstNewIgnores);
                    globalLst.RemoveAll(i => existingIgnores.Any(ei => ei.Pattern.Equals(i.Pattern))); // rmv ignores aleardy in DB
                    globalLst.RemoveAll(i => lstOldIgnores.Any(ei => ei.Pattern.Equals(i.Pattern))); // rmv ignores to be deleted from DB
                    lstOldIgnores.RemoveAll(oi => !existingIgnores.Any(ei => ei.Pattern.Equals(oi.Pattern))); // rmv deletions of ignores not in DB

                    ctx.Ignores.AddRange(globalLst);
                    ctx.Ignores.RemoveRange(lstOldIgnores);

                    ctx.SaveChanges();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Updates a stored workspace's status from its sync status, or creates the row if missing.
        /// Example: a row with IsFreshImport set whose status changes to InSync has the flag
        /// cleared. A failure in the lookup or update is caught inside, and the save still runs.
        /// </summary>
        internal void UpdateWorkspace(Workspace pWorkspace)
        {
            lock (updatWorkspaceLock)
            {
                try
                {
                    if (DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Win)
                    {
                        using var context = new ShellDataContext();
                        try
                        {
                            var objShellWS = context.Workspace.SingleOrDefault(ws => pWorkspace.Name == ws.Name);
                            if (objShellWS != null)
                            {
                                // SyncStatus goes through OverlayConverter to an overlay and then,
                                // by name, to Status; a name with no Status member throws and is
                                // caught below.
                                var status = (ShellExtension.Data.Status)Enum.Parse(typeof(ShellExtension.Data.Status), OverlayConverter.Get(pWorkspace.SyncStatus).ToString());
                                if (objShellWS.WorkspaceStatus != status)
                                {
                                    objShellWS.WorkspaceStatus = status;
                                    // The flag is cleared only when the status changes to InSync;
                                    // a row already InSync keeps its flag.
                                    if (objShellWS.IsFreshImport && status == ShellExtension.Data.Status.InSync)
                                    {
                                        objShellWS.IsFreshImport = false;
                                    }
                                }
                            }
                            else
                            {
                                // A new row is created only when a local replica with a non-empty
                                // CurrentPath exists; otherwise nothing is added.
                                var lr = LocalReplicaFactory.getInstance().getByWorkspace(pWorkspace);
                                if (lr != null && !String.IsNullOrEmpty(lr.CurrentPath))
                                {
                                    // New rows always start InSync whatever the workspace's
                                    // current sync status, and IsFreshImport is left at its
                                    // default.
                                    objShellWS = new ShellExtension.Data.Workspace
                                    {
                                        Name = pWorkspace.Name,
                                        WorkspaceStatus = ShellExtension.Data.Status.InSync,
                                        MountPoint = lr.CurrentPath
                                    };
                                    context.Workspace.Add(objShellWS);
                                }
                            }
                        }
                        catch { }
                        // Runs even after the inner catch, saving whatever had been tracked; a
                        // save failure is swallowed by the outer catch.
                        context.SaveChanges();
                    }
                    else
                    {
                        // Shared instance; not disposed here.
                        var context = Utilities.ShellDataContextOSX.Instance;
                        try
                        {
                            var objShellWS = context.Workspaces.SingleOrDefault(ws => pWorkspace.Name == ws.Name);
                            if (objShellWS != null)
                            {
                                var status = (ShellExtension.Data.Status)Enum.Parse(typeof(ShellExtension.Data.Status), OverlayConverter.Get(pWorkspace.SyncStatus).ToString());
                                if (objShellWS.WorkspaceStatus != status)
                                {
                                    objShellWS.WorkspaceStatus = status;
                                    if (objShellWS.IsFreshImport && status == ShellExtension.Data.Status.InSync)
                                    {
                                        objShellWS.IsFreshImport = false;
                                    }
                                }
                            }
                            else
                            {
                                objShellWS = context.Workspaces.Create();
                                objShellWS.Name = pWorkspace.Name;
                                objShellWS.WorkspaceStatus = ShellExtension.Data.Status.InSync;
                                // No replica null check on this path; a null replica throws and
                                // the inner catch skips the add.
                                objShellWS.MountPoint = LocalReplicaFactory.getInstance().getByWorkspace(pWorkspace).CurrentPath;
                                context.Workspaces.Add(objShellWS);
                            }
                        }
                        catch { }
                        context.SaveChanges();
                    }
                }
                catch { return; }
            }
        }

        /// <summary>
        /// Deletes every row with this name and does nothing when none exists; PathStatus rows for
        /// the workspace are not touched here.
        /// </summary>
        internal void RemoveWorkspace(Workspace pWorkspace)
        {
            lock (updatWorkspaceLock)
            {
                try
                {
                    if (DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Win)
                    {
                        using var context = new ShellDataContext();
                        context.Workspace.RemoveRange(context.Workspace.Where(ws => ws.Name == pWorkspace.Name));
                        context.SaveChanges();
                    }
                    else
                    {
                        var context = Utilities.ShellDataContextOSX.Instance;
                        context.Workspaces.RemoveRange(context.Workspaces.Where(ws => ws.Name == pWorkspace.Name));
                        context.SaveChanges();
                    }
                }
                catch { return; }
            }
        }

        /// <summary>
        /// Delegates to the platform context's static CleanUp and ignores any exception.
        /// </summary>
        internal void Cleanup()
        {
            try
            {
                if (DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Win)
                {
                    ShellDataContext.CleanUp();
                }
                else
                {
                    Utilities.ShellDataContextOSX.CleanUp();
                }
            }
            catch { return; }
        }

        /// <summary>
        /// Adds the setting when no row has its name, otherwise saves only when the value differs;
        /// it does not take the workspace lock.
        /// </summary>
        internal void UpdateSetting(Setting pSetting)
        {
            try
            {
                if (DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Win)
                {
                    using var context = new ShellDataContext();
                    // The row of the setting's own name (it was always AllowFolderSync's, so
                    // EnableImportThisFolder never got there); a missing row is added.
                    var shellSetting = context.ShellSetting.FirstOrDefault(s => s.Name == pSetting.Name);
                    if (shellSetting == null)
                    {
                        context.ShellSetting.Add(new ShellSetting() { Name = pSetting.Name, Value = pSetting.Value });
                        context.SaveChanges();
                    }
                    else
                    {
                        // Ordinal string inequality; an unchanged value skips the save.
                        if (pSetting.Value != shellSetting.Value)
                        {
                            shellSetting.Value = pSetting.Value;
                            context.SaveChanges();
                        }
                    }
                }
                else
                {
                    var ctx = Utilities.ShellDataContextOSX.Instance;
                    var shellSetting = ctx.ShellSettings.FirstOrDefault(s => s.Name == pSetting.Name);
                    if (shellSetting == null)
                    {
                        ctx.ShellSettings.Add(new ShellSetting() { Name = pSetting.Name, Value = pSetting.Value });
                        ctx.SaveChanges();
                    }
                    else if (shellSetting.Value != pSetting.Value)
                    {
                        shellSetting.Value = pSetting.Value;
                        ctx.SaveChanges();
                    }
                }
            }
            catch { return; }
        }

        /// <summary>
        /// Sets the flag that UpdateWorkspace clears once the workspace's status changes to InSync;
        /// a workspace without a row is left alone.
        /// </summary>
        internal void MarkAsFreshImport(Workspace pWorkspace)
        {
            lock (updatWorkspaceLock)
            {
                try
                {
                    if (DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Win)
                    {
                        using var context = new ShellDataContext();
                        try
                        {
                            // Duplicate names make SingleOrDefault throw; the inner catch swallows
                            // it and nothing is saved.
                            var objShellWS = context.Workspace.SingleOrDefault(ws => pWorkspace.Name == ws.Name);
                            if (objShellWS != null)
                            {
                                objShellWS.IsFreshImport = true;
                                context.SaveChanges();
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        var context = Utilities.ShellDataContextOSX.Instance;
                        try
                        {
                            var objShellWS = context.Workspaces.SingleOrDefault(ws => pWorkspace.Name == ws.Name);
                            if (objShellWS != null)
                            {
                                objShellWS.IsFreshImport = true;
                                context.SaveChanges();
                            }
                        }
                        catch { }
                    }
                }
                catch { return; }
            }
        }

        /// <summary>
        /// Rewrites the stored mount point only when it differs, and does nothing for an unknown
        /// workspace. It does not take updatWorkspaceLock, so it can run alongside UpdateWorkspace.
        /// </summary>
        internal void UpdateMountPoint(Workspace pWorkspace, string pMountPoint)
        {
            try
            {
                if (DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Win)
                {
                    using var context = new ShellDataContext();
                    try
                    {
                        var objShellWS = context.Workspace.SingleOrDefault(ws => pWorkspace.Name == ws.Name);
                        if (objShellWS != null)
                        {
                            if (objShellWS.MountPoint != pMountPoint)
                            {
                                objShellWS.MountPoint = pMountPoint;
                                context.SaveChanges();
                            }
                        }
                    }
                    catch { }
                }
                else
                {
                    // Shared instance; the extra brace block below only adds a scope.
                    var context = Utilities.ShellDataContextOSX.Instance;
                    {
                        try
                        {
                            var objShellWS = context.Workspaces.SingleOrDefault(ws => pWorkspace.Name == ws.Name);
                            if (objShellWS != null)
                            {
                                if (objShellWS.MountPoint != pMountPoint)
                                {
                                    objShellWS.MountPoint = pMountPoint;
                                    context.SaveChanges();
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }
        }
    }
}
