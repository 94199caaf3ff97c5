/*
 * Keeps the overlay state of one workspace, with statuses held in an OverlayCache keyed by paths
 * relative to the mount point. Update writes a status to a path and then to each parent folder in
 * turn, stopping at the first level the cache reports as unchanged. The changed paths are handed
 * to the shared OverlayUpdateSender as absolute paths for a batched shell refresh. Workspaces in
 * direct-server-link mode skip caching entirely and always report InSync. Locked paths report
 * Locked, ahead of any cached or link-based status. MountPoint is captured from the local replica
 * at construction and only changes through UpdateMountPoint.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Client.Ignores;
using Ignores;
using IO.Path;
using BelnoZo.Business;
using Utilities;

namespace Shell.Overlay
{
    internal class OverlayStatus
    {
        protected static readonly Logging.ILog Log = Logging.LogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal string MountPoint { get; private set; }
        private readonly Workspace Workspace;
        private readonly LocalReplica LocalReplica;
        private readonly DBWriter DBWriter;
        private readonly List<ISystemIgnore> SystemIgnores;
        private List<IUserIgnore> UserIgnores { get; set; }
        private readonly OverlayCache Cache;
        private readonly OverlayUpdateSender UpdateSender;

        public OverlayStatus(Workspace pWorkspace, OverlayUpdateSender pSender, DBWriter pDBWriter)
        {
            Workspace = pWorkspace;
            LocalReplica = LocalReplicaFactory.getInstance().getByWorkspace(Workspace);
            MountPoint = LocalReplica.CurrentPath;
            UpdateSender = pSender;
            DBWriter = pDBWriter;
            SystemIgnores = SystemIgnoresProvider.GetAll().ToList();
            // If the vault or its ignores cannot be loaded, the error is swallowed and UserIgnores
            // stays null until RefreshUserIgnores succeeds.
            try
            {
                var vault = VaultManager.GetVault(Workspace.Name);
                UserIgnores = vault.Ignores.GetUserIgnores().ToList();
            }
            catch (Exception)
            { }
            Cache = new OverlayCache();
        }

        internal void Update(IEnumerable<string> pRelativePaths, Overlay pStatus, bool pForceUpdate = false)
        {
            if (LocalReplica.DirectServerLink)
                return;
            foreach (var path in pRelativePaths)
            {
                Update(path, pStatus, pForceUpdate);
            }
        }

        /// <summary>
        /// Nothing is done for an unmounted replica or when the cache already holds this status for
        /// the path. Each refresh failure is logged per path, so one bad path does not stop the
        /// rest.
        /// </summary>
        internal void Update(string pRelativePath, Overlay pStatus, bool pForceUpdate = false)
        {
            if (LocalReplica.DirectServerLink)
                return;
            if (LocalReplica.Mounted && Cache.GetStatus(pRelativePath) != pStatus)
            {
                var pathList = UpdateTree(pRelativePath, pStatus);
                if (pathList.Count > 0 || pForceUpdate)
                {
                    pathList.ForEach(path =>
                    {
                        try
                        {
                            // Combining with the current MountPoint means a stale MountPoint
                            // yields stale absolute paths until UpdateMountPoint runs.
                            UpdateSender.UpdatePath(System.IO.Path.Combine(MountPoint, path.Key));
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Failed to update shell overlay for path [" + path.Key + "]: " + ex.Message);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Example: "a/b/c.txt" is set, then "a/b", then "a". GetDirectoryName("a") returns an
        /// empty string and ends the loop. The walk also stops early when SetStatus returns false,
        /// or on any exception, and returns only the paths that were changed.
        /// </summary>
        private List<KeyValuePair<string, Overlay>> UpdateTree(string pRelativePath, Overlay pStatus)
        {
            List<KeyValuePair<string, Overlay>> lstChangedPaths = new List<KeyValuePair<string, Overlay>>();

            string relativePath = pRelativePath;
            while (!string.IsNullOrWhiteSpace(relativePath))
            {
                try
                {
                    if (Cache.SetStatus(relativePath, pStatus))
                    {
                        lstChangedPaths.Add(new KeyValuePair<string, Overlay>(relativePath, pStatus));
                        relativePath = System.IO.Path.GetDirectoryName(relativePath);
                    }
                    else
                        break;
                }
                catch
                {
                    break;
                }
            }
            return lstChangedPaths;
        }

        /// <summary>
        /// The lock check runs first, so a locked path shows Locked even in direct-server-link
        /// mode. Otherwise that mode always reports InSync without consulting the cache.
        /// </summary>
        public Overlay GetStatus(string pRelativePath)
        {
            IPath path = LockManager.Instance.GetPathFromRelative(Workspace.Name, pRelativePath);
            if (LockManager.Instance.IsLocked(Workspace.Name, path))
                return Overlay.Locked;

            if (LocalReplica.DirectServerLink)
                return Overlay.InSync;

            return Cache.GetStatus(pRelativePath);
        }

        /// <summary>
        /// On success the whole shell view is refreshed, because changed ignore rules can affect
        /// any path. Failures are only logged.
        /// </summary>
        public void RefreshUserIgnores()
        {
            try
            {
                var vault = VaultManager.GetVault(Workspace.Name);
                UserIgnores = vault.Ignores.GetUserIgnores().ToList();
                UpdateSender.GlobalRefresh();
            }
            catch (Exception ex)
            {
                Log.Error("Failed updating Ignores shell overlay icons for vault [" + this.Workspace.Name + " - " + this.Workspace.Label + "].", ex);
            }
        }

        /// <summary>
        /// The mount-point status is kept apart from path statuses, and a refresh of the mount
        /// point is queued only when it actually changes.
        /// </summary>
        internal void SetMountPointStatus(Overlay pStatus)
        {
            if (LocalReplica.Mounted && pStatus != Cache.GetMountPointStatus())
            {
                Cache.SetMountPointStatus(pStatus);
                UpdateSender.UpdateMountPoint(MountPoint);
            }
        }

        internal void MarkAsFreshImport(Workspace pWorkspace)
        {
            DBWriter.MarkAsFreshImport(pWorkspace);
            UpdateSender.UpdateMountPoint(MountPoint);
        }

        /// <summary>
        /// Picks up a relocated replica folder and persists the new location. It does nothing when
        /// the path is unchanged.
        /// </summary>
        internal void UpdateMountPoint()
        {
            if (MountPoint != LocalReplica.CurrentPath)
            {
                MountPoint = LocalReplica.CurrentPath;
                DBWriter.UpdateMountPoint(this.Workspace, MountPoint);
            }
        }
    }
}
