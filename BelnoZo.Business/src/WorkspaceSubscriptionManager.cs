/*
 * Subscribes the client to server-side workspace-updated events whenever permissions change for a
 * workspace that is mounted or out of space, and also offers explicit subscribe and unsubscribe
 * calls. Each request is sent on a background task through the workspace's sync client and waits
 * at most Settings.WebRequestTimeOut. Only a completed call with a success status raises
 * Subscribed or UnSubscribed; timeouts and failures are just logged. Initialize hooks the
 * permission updates and Stop removes that hook.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Client.Vault;
using Logging;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Response;
using SubscribeEvents = Sync.Messaging.Messages.Events.Subscribe;
using UnSubscribeEvents = Sync.Messaging.Messages.Events.UnSubscribe;

namespace BelnoZo.Business
{
    public class WorkspaceSubscriptionManager
    {
        private static WorkspaceSubscriptionManager _instance;
        private readonly ILog log = LogManager.GetClassLogger(typeof(WorkspaceSubscriptionManager));

        public event EventHandler<Workspace> Subscribed;
        public event EventHandler<Workspace> UnSubscribed;

        /// <summary>
        /// Creates the single instance on the first call and returns it afterwards.
        /// </summary>
        public static WorkspaceSubscriptionManager getInstance()
        {
            if (_instance == null)
            {
#pragma warning disable S2696
                if (_instance == null) _instance = new WorkspaceSubscriptionManager();
#pragma warning restore S2696
            }
            return _instance;
        }
        private WorkspaceSubscriptionManager()
        {
        }

        public void Initialize()
        {
            PermissionFactory.getInstance().ObjectsUpdated += PermissionFactory_ObjectsUpdated;
        }

        public void Stop()
        {
            PermissionFactory.getInstance().ObjectsUpdated -= PermissionFactory_ObjectsUpdated;
        }

        /// <summary>
        /// Skips permissions whose workspace ID is not found, and workspaces in any other drive
        /// state. Several permissions for the same workspace lead to several subscribe requests.
        /// </summary>
        private void PermissionFactory_ObjectsUpdated(List<Permission> pPermissions)
        {
            foreach (Permission p in pPermissions)
            {
                Workspace workspace = WorkspaceFactory.getInstance().GetObject(p.WorkspaceID);
                if (workspace != null)
                {
                    if (workspace.Status == DriveState.mounted || workspace.Status == DriveState.outOfSpace)
                    {
                        SubscribeToWorkspaceEvents(workspace);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the workspace has no sync client or no permissions. The method returns
        /// before the server answers, so callers learn of success only through Subscribed.
        /// </summary>
        public void SubscribeToWorkspaceEvents(Workspace pWorkspace)
        {
            ISyncClient objConn = PersistentConnectionManager.getInstance().GetSyncClientForWorkspace(pWorkspace);
            if (objConn != null)
            {
                if (PermissionFactory.getInstance().getHighestPermissionsForWorkspace(pWorkspace).Count == 0) return;
                Task.Run(() =>
                {
                    Task<ACK> t = objConn.Request<ACK>(new SubscribeEvents.WorkspaceUpdated(pWorkspace.Name, ""), default);
                    // A timeout leaves the task unfinished, so the status check below treats it as
                    // a failure. Because of the short-circuit, Result is read only after the task
                    // ran to completion.
                    t.Wait(Settings.WebRequestTimeOut);
                    if (t.Status != TaskStatus.RanToCompletion ||t.Result.Status != ResponseCode.Sucess)
                    {
                        log.Info("Could not subscribe to workspace updated event for workspace: " + pWorkspace.Name + " - " + pWorkspace.Label);
                        return;
                    }

                    log.Info("Subscribe to workspace updated successful for workspace: " + pWorkspace.Name + " - " + pWorkspace.Label);
                    Subscribed?.Invoke(this, pWorkspace);
                });
            }
        }

        /// <summary>
        /// Unlike subscribing, this also requires the connection status to be Connected and does
        /// not check permissions.
        /// </summary>
        public void UnsubscribeFromWorkspaceEvents(Workspace pWorkspace)
        {
            ISyncClient objConn = PersistentConnectionManager.getInstance().GetSyncClientForWorkspace(pWorkspace);
            if (objConn != null)
            {
                if (objConn.Status == Connection.ConnectionStatus.Connected)
                {
                    Task.Run(() =>
                    {
                        Task<IResponseMessage> t = objConn.Request<IResponseMessage>(new UnSubscribeEvents.WorkspaceUpdated(pWorkspace.Name, ""), default);
                        t.Wait(Settings.WebRequestTimeOut);
                        if (t.Status != TaskStatus.RanToCompletion || t.Result.Status != ResponseCode.Sucess)
                        {
                            log.Info("Could not unsubscribe to workspace updated event for workspace: " + pWorkspace.Name + " - " + pWorkspace.Label);
                            return;
                        }

                        log.Info("Unsubscribe from workspace updated successful for workspace: " + pWorkspace.Name + " - " + pWorkspace.Label);
                        UnSubscribed?.Invoke(this, pWorkspace);
                    });
                }
            }
        }
    }
}
