/*
 * Keeps shell overlay state in step with sync activity by subscribing, at construction, to vault,
 * ignore, archive-event, lock, workspace and local-replica notifications. Each handler moves its
 * work onto a Task.Run background task, so whoever raises these events is not held up. Path status
 * changes are grouped per overlay, written to the database through the shared DBWriter, and only
 * then pushed to the workspace's OverlayStatus held by the provider. Workspace and replica changes
 * add, refresh or drop whole OverlayStatus entries, and ignore changes rewrite the stored ignores
 * before refreshing the affected workspaces.
 */
using IO.Filesystem.Locking;
using Ignores;
using BelnoZo.Business;
using SyncLib.Client.Replica;
using SyncLib.DB;
using SyncLib.DB.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Client.Vault.Dashboard;
using Sync;

namespace Shell.Overlay
{
    internal class OverlayEventListener
    {
        protected static readonly Logging.ILog Log = Logging.LogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly OverlayStatusProvider Provider;
        private readonly DBWriter DBWriter;

        /// <summary>
        /// All subscriptions happen here; vaults present now get their ignore handlers in the loop
        /// below, and vaults added later get them through VaultManager_VaultAdded.
        /// </summary>
        public OverlayEventListener(OverlayStatusProvider pProvider, DBWriter pDBWriter)
        {
            Provider = pProvider;
            DBWriter = pDBWriter;

            //Registering Ignores
            VaultManager.VaultAdded += VaultManager_VaultAdded;
            VaultManager.VaultRemoved += VaultManager_VaultRemoved;
            foreach (IDashboardVault pVault in VaultManager.GetAll())
            {
                pVault.Ignores.UserIgnoresAdded += Ignores_UserIgnoresAdded;
                pVault.Ignores.UserIgnoresRemoved += Ignores_UserIgnoresRemoved;
                pVault.Ignores.UserIgnoresUpdated += Ignores_UserIgnoresUpdated;
            }

            //Registering SyncStatus
            EventChanges.EventsDeleted += Archive_EventsDeleted;
            EventChanges.EventsUpdated += Archive_EventsUpdated;

            LockManager.Instance.LockedPathsUpdated += LockedPathsUpdated;
            WorkspaceFactory.getInstance().ObjectsDeleted += WorkspaceFactory_ObjectsDeleted;
            WorkspaceFactory.getInstance().ObjectsUpdated += WorkspaceFactory_ObjectsUpdated;
            WorkspaceFactory.getInstance().AllObjectsDeleted += WorkspaceFactory_AllObjectsDeleted;

            LocalReplicaFactory.getInstance().ObjectsUpdated += LocalReplica_ObjectsUpdated;
        }

        /// <summary>
        /// Turns a batch of archive events into one status per path: a path already locked in
        /// memory stays Locked, and any other path takes the status OverlayConverter derives from
        /// its event.
        /// </summary>
        private void Archive_EventsUpdated(string pWSName, List<Event> pEvents)
        {
            Workspace objWS = WorkspaceFactory.getInstance().getByName(pWSName);
            OverlayStatus objHandler = Shell.Provider.GetOverlayStatusProvider().GetByWorkspace(objWS);

            //copy to prevent problems when acessing the object in a async task
            List<Event> copy = new List<Event>(pEvents);
            Task.Run(async () =>
            {
                var dic = new Dictionary<string, Overlay>();
                var overlays = new Dictionary<Overlay, List<string>>();
                foreach (Event pEvent in copy)
                {
                    var newEnuStatus = objHandler.GetStatus(pEvent.Path) == Overlay.Locked ? Overlay.Locked : OverlayConverter.Get(pEvent);
                    // A path can occur several times in one batch; the last event wins, and the
                    // path is taken out of its earlier group so it sits in only one. Example:
                    // a.txt Syncing then Failed gives dic[a.txt] = NotInSync, an empty Syncing
                    // list and NotInSync = [a.txt].
                    if (dic.TryGetValue(pEvent.Path, out Overlay oldEnuStatus))
                    {
                        overlays[oldEnuStatus].Remove(pEvent.Path);
                    }
                    dic[pEvent.Path] = newEnuStatus;

                    if (!overlays.ContainsKey(newEnuStatus))
                    {
                        overlays[newEnuStatus] = new List<string>();
                    }
                    overlays[newEnuStatus].Add(pEvent.Path);
                }
                await WriteUpdatesAsync(objWS, dic, overlays);
            });
        }

        /// <summary>
        /// Writes the new statuses to the database before touching the in-memory handler, then
        /// calls Update once per overlay group with that group's whole path list.
        /// </summary>
        private async Task WriteUpdatesAsync(Workspace pWs, Dictionary<string, Overlay> pUpdates, Dictionary<Overlay, List<string>> pOverlays)
        {
            //write to DB
            await DBWriter.SetPathStatusAsync(pWs, pUpdates);

            OverlayStatus objHandler = Provider.GetByWorkspace(pWs);
            foreach (KeyValuePair<Overlay, List<string>> pair in pOverlays)
            {
                objHandler.Update(pair.Value, pair.Key, false);
            }
        }

        /// <summary>
        /// Deleted events clear a path's overlay to None unless the path is locked in memory, in
        /// which case it keeps Locked.
        /// </summary>
        private void Archive_EventsDeleted(string pWSName, List<Event> pEvents)
        {
            Workspace objWS = WorkspaceFactory.getInstance().getByName(pWSName);
            OverlayStatus objHandler = Shell.Provider.GetOverlayStatusProvider().GetByWorkspace(objWS);

            Task.Run(async () =>
            {
                var dic = new Dictionary<string, Overlay>();
                var overlays = new Dictionary<Overlay, List<string>>();
                foreach (Event pEvent in pEvents)
                {
                    var newEnuStatus = (objHandler.GetStatus(pEvent.Path) == Overlay.Locked ? Overlay.Locked : Overlay.None);
                    dic[pEvent.Path] = newEnuStatus;

                    if (!overlays.ContainsKey(newEnuStatus))
                    {
                        overlays[newEnuStatus] = new List<string>();
                    }
                    overlays[newEnuStatus].Add(pEvent.Path);
                }
                await WriteUpdatesAsync(objWS, dic, overlays);
            });
        }

        /// <summary>
        /// An unmounted replica drops its workspace's overlay state; a mounted one re-reads its
        /// mount point when the replica path differs from the stored one, then takes its
        /// mount-point overlay from the workspace sync state.
        /// </summary>
        private void LocalReplica_ObjectsUpdated(List<LocalReplica> arrObjects)
        {
            Task.Run(() =>
            {
                foreach (LocalReplica local in arrObjects)
                {
                    Workspace objWS = WorkspaceFactory.getInstance().getByLocalReplica(local);
                    if (!local.Mounted)
                    {
                        Provider.RemoveByWorkspace(objWS);
                    }
                    else
                    {
                        OverlayStatus objStatus = Provider.GetByWorkspace(objWS);
                        if (objStatus.MountPoint != local.CurrentPath)
                        {
                            objStatus.UpdateMountPoint();
                        }
                        // OverlayConverter.Get maps by name, so the workspace sync state needs a
                        // same-named Overlay member.
                        objStatus.SetMountPointStatus(OverlayConverter.Get(objWS.SyncStatus));
                    }
                }
            });
        }

        private void WorkspaceFactory_AllObjectsDeleted()
        {
            Task.Run(() =>
            {
                Provider.Clear();
            });
        }

        /// <summary>
        /// Refreshes each workspace's mount-point overlay and its database record.
        /// </summary>
        private void WorkspaceFactory_ObjectsUpdated(List<Workspace> pWorkspaces)
        {
            Task.Run(() =>
            {
                foreach (Workspace pWS in pWorkspaces)
                {
                    Provider.GetByWorkspace(pWS).SetMountPointStatus(OverlayConverter.Get(pWS.SyncStatus));
                    DBWriter.UpdateWorkspace(pWS);
                }
            });
        }

        private void WorkspaceFactory_ObjectsDeleted(List<Workspace> pWorkspaces)
        {
            Task.Run(() =>
            {
                // The DBWriter cleanup runs once for the batch, before each deleted workspace is
                // dropped from the provider and from the database.
                DBWriter.Cleanup();
                foreach (Workspace pWS in pWorkspaces)
                {
                    Provider.RemoveByWorkspace(pWS);
                    DBWriter.RemoveWorkspace(pWS);
                }
            });
        }

        /// <summary>
        /// A lock sets the path to Locked; an unlock takes the path's status from its workspace's
        /// OverlayStatus. The database is written first, then the in-memory entry is updated with
        /// the flag true, where batch updates pass false.
        /// </summary>
        private void LockedPathsUpdated(ILockedPath pLockedPath, bool pLocked)
        {
            Task.Run(async () =>
            {
                Workspace pWS = WorkspaceFactory.getInstance().getByName(pLockedPath.WorkspaceName);
                Overlay newEnuStatus = pLocked ? Overlay.Locked : Shell.Provider.GetOverlayStatusProvider().GetByWorkspace(pWS).GetStatus(pLockedPath.Path.Relative);

                await DBWriter.SetPathStatusAsync(pWS, new Dictionary<string, Overlay> { { pLockedPath.Path.Relative, newEnuStatus } });

                Provider.GetByWorkspace(pWS).Update(pLockedPath.Path.Relative, newEnuStatus, true);
            });
        }

        /// <summary>
        /// Removing the handlers before adding them keeps a vault from holding two copies of each,
        /// since removing an unattached handler does nothing; they are attached before
        /// ForceNotification so any notification it raises reaches them.
        /// </summary>
        private void VaultManager_VaultAdded(object sender, DashboardVaultEventArgs e)
        {
            e.Vault.Ignores.UserIgnoresAdded -= Ignores_UserIgnoresAdded;
            e.Vault.Ignores.UserIgnoresUpdated -= Ignores_UserIgnoresUpdated;
            e.Vault.Ignores.UserIgnoresRemoved -= Ignores_UserIgnoresRemoved;

            e.Vault.Ignores.UserIgnoresAdded += Ignores_UserIgnoresAdded;
            e.Vault.Ignores.UserIgnoresUpdated += Ignores_UserIgnoresUpdated;
            e.Vault.Ignores.UserIgnoresRemoved += Ignores_UserIgnoresRemoved;
            e.Vault.Ignores.ForceNotification();
        }

        private void VaultManager_VaultRemoved(object sender, DashboardVaultEventArgs e)
        {
            e.Vault.Ignores.UserIgnoresAdded -= Ignores_UserIgnoresAdded;
            e.Vault.Ignores.UserIgnoresUpdated -= Ignores_UserIgnoresUpdated;
            e.Vault.Ignores.UserIgnoresRemoved -= Ignores_UserIgnoresRemoved;
        }

        /// <summary>
        /// Added, updated and removed ignores are all handled alike, through UserIgnores_UpdateAll
        /// with the ignores the event carries.
        /// </summary>
        private void Ignores_UserIgnoresAdded(object sender, UserIgnoresEventArgs e)
        {
            UserIgnores_UpdateAll(e.UserIgnores);
        }

        private void Ignores_UserIgnoresUpdated(object sender, UserIgnoresEventArgs e)
        {
            UserIgnores_UpdateAll(e.UserIgnores);
        }

        private void Ignores_UserIgnoresRemoved(object sender, UserIgnoresEventArgs e)
        {
            UserIgnores_UpdateAll(e.UserIgnores);
        }

        /// <summary>
        /// Rewrites the stored ignores, then refreshes each workspace named by the given ignores
        /// exactly once. Example: ignores for workspaces A, A and B give the list [A, B] and two
        /// refreshes.
        /// </summary>
        private void UserIgnores_UpdateAll(List<IUserIgnore> pUserIgnores)
        {
            Task.Run(() =>
            {
                DBWriter.SetIgnores();

                //Get all workspace-ids
                List<Guid> wsList = new List<Guid>();
                foreach (IUserIgnore userIgnore in pUserIgnores)
                {
                    if (!wsList.Contains(userIgnore.WorkspaceID))
                    {
                        wsList.Add(userIgnore.WorkspaceID);
                    }
                }

                //Update overlay of all workspaces
                foreach (Guid wsID in wsList)
                {
                    Workspace ws = WorkspaceFactory.getInstance().GetObject(wsID);
                    OverlayStatus handlerStatus = Provider.GetByWorkspace(ws);
                    handlerStatus.RefreshUserIgnores();
                }
            });
        }

        /// <summary>
        /// Rewrites the stored ignores and refreshes every OverlayStatus the provider holds, not
        /// only selected workspaces.
        /// </summary>
        private void UserIgnoreFactory_AllObjectsDeleted()
        {
            Task.Run(() =>
            {
                DBWriter.SetIgnores();
                foreach (OverlayStatus pHandler in Provider.GetAll())
                {
                    pHandler.RefreshUserIgnores();
                }
            });
        }
    }
}
