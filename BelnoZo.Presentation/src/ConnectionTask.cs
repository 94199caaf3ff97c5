/*
 * Ties network-availability and persistent-connection events to connecting, disconnecting and
 * syncing the initialized workspaces. init must run first: it starts the network monitor and the
 * connection manager and attaches the static handlers. stop stops both and detaches the handlers
 * attached to them. The persistent-connection handlers act only when Settings.ForceLegacySync is
 * false. The legacy SyncJob handler disconnects only when it is true, so exactly one of the two
 * paths reacts to a lost connection. Workspaces are matched to a connection by comparing the host
 * of their StorageApiUrl with the host name the event carries.
 */
using System;
using System.Linq;
using Accounts;
using ErrorHandling;
using Logging;
using Messaging.Client;
using DaldeNor;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.Syncing;
using Sync;
using Threading;
using Utilities;

namespace BelnoZo.Presentation
{
    public class ConnectionTask
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(ConnectionTask));

        public static void init()
        {
            // SSL validation is set up before any monitor or connection is started.
            SSLValidator.init(Settings.SecureLogUrl);

            NetworkMonitor.networkChanged += NetworkMonitor_networkChanged;
            NetworkMonitor.run();

            // The manager is initialized before its events are subscribed.
            PersistentConnectionManager.getInstance()
                .initialize();
            PersistentConnectionManager.getInstance()
                .AccountAuthenticationFailed += PersistentConnection_AuthenticationFailed;

            PersistentConnectionManager.getInstance()
                .ConnectionReady += PersistentConnection_ConnectionReady;
            PersistentConnectionManager.getInstance()
                .Connected +=
                PersistentConnection_Connected;
            PersistentConnectionManager.getInstance()
                .Disconnected +=
                PersistentConnection_Disconnected;

            SyncJob.noConnection += SyncJob_NoConnection;
        }

        /// <summary>
        /// Runs when a persistent connection to a host comes up. The argument is compared with
        /// Uri.Host, so it is treated as a host name rather than a full URL. Only workspaces
        /// currently Disconnected on that host are considered.
        /// </summary>
        private static void PersistentConnection_Connected(string pStorageApiUrl)
        {
            if (Settings.ForceLegacySync) return;

            foreach (var ws in WorkspaceFactory.getInstance()
                         .getInitialized()
                         .Where(ws => new Uri(ws.StorageApiUrl).Host == pStorageApiUrl)
                         .ToList()
                         .Where(w => w.ConnectStatus == WorkspaceConnectState.Disconnected))
            {
                log.Info("PersistentConnection for host [" + pStorageApiUrl +
                         "] is connected: reconnecting vaults...");

                // Workspaces flagged for auto-reconnect are connected again. The others only get
                // SyncStatus Disconnected and stay offline.
                if (ws.AutoReConnect)
                {
                    log.Info("Workspace " + ws.Label + " (" + ws.Name +
                             ") had AutoReconnect set to True: Reconnect it");
                    WorkspaceTask.getInstance()
                        .Connect(ws);
                }
                else
                {
                    log.Info("Workspace " + ws.Label + " (" + ws.Name +
                             ") had AutoReconnect set to false: previously manually disconnected by user, change status to UserDisconnected");
                    ws.SyncStatus = SyncState.Disconnected;
                }
            }
        }

        /// <summary>
        /// Runs when the connection to a host drops. Each workspace on that host that is not
        /// already Disconnected is disconnected with OfflineConnecting as its sync state.
        /// </summary>
        private static void PersistentConnection_Disconnected(string pStorageApiUrl)
        {
            if (Settings.ForceLegacySync) return;
            foreach (var ws in WorkspaceFactory.getInstance()
                         .getInitialized()
                         .Where(ws => new Uri(ws.StorageApiUrl).Host == pStorageApiUrl)
                         .ToList()
                         .Where(w => w.ConnectStatus != WorkspaceConnectState.Disconnected))
            {
                log.Info("Disconnecting workspace " + ws.Label + " (" + ws.Name +
                         ") because PersistentConnection disconnected to host [" + pStorageApiUrl + "].");

                WorkspaceTask.getInstance()
                    .Disconnect(ws, SyncState.OfflineConnecting);
            }
        }

        /// <summary>
        /// Once a host's connection is ready, every initialized workspace on that host is synced,
        /// whatever its connect status.
        /// </summary>
        private static void PersistentConnection_ConnectionReady(object sender, ConnectionReadyEventArgs e)
        {
            if (Settings.ForceLegacySync) return;
            log.Info(string.Format("Persistent Connection for {0} is ready ==> Schedule syncs",
                e.ConnectionHostName));

            foreach (var ws in WorkspaceFactory.getInstance().getInitialized().Where(
                         ws => new Uri(ws.StorageApiUrl).Host.Equals(e.ConnectionHostName)).ToList())
            {
                Syncer.sync(ws);
            }
        }

        /// <summary>
        /// Handles loss of connection reported by a legacy SyncJob, which is expected as the
        /// sender. The loss is logged in either sync mode, but the workspace is only disconnected
        /// when legacy sync is forced.
        /// </summary>
        private static void SyncJob_NoConnection(object sender, EventArgs e)
        {
            var syncJob = sender as SyncJob;

            var ws = syncJob.Workspace;

            log.Info("Workspace " + ws.Label + " (" + ws.Name + "): legacy SyncJob lost connection");

            if (!Settings.ForceLegacySync) return;

            if (syncJob.Workspace.ConnectStatus != WorkspaceConnectState.Disconnected)
            {
                log.Info("Disconnecting workspace " + ws.Label + " (" + ws.Name +
                         ") because legacy SyncJob lost connection.");
                WorkspaceTask.getInstance()
                    .Disconnect(ws, SyncState.OfflineConnecting);
            }
        }

        private static void NetworkMonitor_networkChanged(object sender, EventArgs e)
        {
            // The body must run on the main thread. When called from another thread, the handler
            // re-queues itself through the main switcher and returns, and the queued call does the
            // work.
            var thread = new TypeSafeAsyncThreadSwitcher<object, EventArgs>(ThreadSwitcherFactory.MainSwitcher);
            if (thread.SwitchRequired)
            {
                thread.runAsync(NetworkMonitor_networkChanged, sender, e);
                return;
            }

            var networkAvailable = NetworkMonitor.IsNetworkAvailable();
            var availability = networkAvailable ? "Available" : "Unavailable";
            log.Info("NetworkMonitor changed availability: network connection is now " + availability + ".");

            // With no initialized workspaces the handler does nothing beyond logging.
            var workspaces = WorkspaceFactory.getInstance().getInitialized().ToList();
            if (workspaces.Count > 0)
            {
                if (networkAvailable)
                {
                    // On regaining the network, Disconnected workspaces are handled the same way
                    // as in PersistentConnection_Connected, but for every host.
                    foreach (var ws in workspaces.Where(w => w.ConnectStatus == WorkspaceConnectState.Disconnected))
                    {
                        if (ws.AutoReConnect)
                        {
                            log.Info("Workspace " + ws.Label + " (" + ws.Name +
                                     ") had AutoReconnect set to True: Reconnect it");
                            WorkspaceTask.getInstance()
                                .Connect(ws);
                        }
                        else
                        {
                            log.Info("Workspace " + ws.Label + " (" + ws.Name +
                                     ") had AutoReconnect set to false: previously manually disconnected by user, change status to UserDisconnected");
                            ws.SyncStatus = SyncState.Disconnected;
                        }
                    }
                }
                else
                {
                    // On losing the network, workspaces the user is disconnecting or has
                    // disconnected keep their state; all others move to OfflineConnecting.
                    foreach (var ws in workspaces.Where(w =>
                                 w.SyncStatus != SyncState.UserDisconnected &&
                                 w.SyncStatus != SyncState.UserDisconnecting))
                    {
                        log.Info("Disconnecting workspace " + ws.Label + " (" + ws.Name +
                                 ") because network connection availability switched to " + availability + ".");
                        WorkspaceTask.getInstance()
                            .Disconnect(ws, SyncState.OfflineConnecting);
                    }
                }
            }
        }

        /// <summary>
        /// Reverses init for the network monitor and the connection manager: each is stopped, then
        /// its handlers are detached.
        /// </summary>
        public static void stop()
        {
            NetworkMonitor.stop();
            NetworkMonitor.networkChanged -= NetworkMonitor_networkChanged;

            PersistentConnectionManager.getInstance().stop();

            PersistentConnectionManager.getInstance()
                .ConnectionReady -= PersistentConnection_ConnectionReady;
            PersistentConnectionManager.getInstance()
                .AccountAuthenticationFailed -= PersistentConnection_AuthenticationFailed;

            PersistentConnectionManager.getInstance()
                .Connected -=
                PersistentConnection_Connected;
            PersistentConnectionManager.getInstance()
                .Disconnected -=
                PersistentConnection_Disconnected;
        }

        /// <summary>
        /// Runs when the persistent connection rejects an account's credentials. It sends a fresh
        /// logon call and decides from the reply whether to log off, re-authenticate or retry. A
        /// null account is ignored.
        /// </summary>
        private static void PersistentConnection_AuthenticationFailed(Account pAccount, ISyncClient pSyncClient)
        {
            if (pAccount == null) return;

            var apiTask = ApiTaskFactory.getInstance()
                .CreateLogonApiTask(pAccount);
            // The handler is attached before sending so the asynchronous reply is not missed.
            apiTask.OnApiMsgHandled += delegate(object sender, ApiMsgHandledEventArgs<LogonApiResponse> e)
            {
                log.Info("Auth retry - Logon API call returned status: [" + e.Response.Status + "], success: " +
                         e.Response.Success);

                // The ApiError_NotLoggedIn status logs the account off and stops here, with no
                // further authentication attempt.
                if (e.Response.Status == (int)ApiStatusCode.ApiError_NotLoggedIn)
                {
                    var at = AccountTask.getInstance();
                    at.logoffAccount(pAccount, true);
                    return;
                }

                if (e.Response.Success)
                {
                    // On success the new token is stored on the account before the connection
                    // authenticates, so that authentication uses it.
                    pAccount.Token = e.Response.Token;
                    PersistentConnectionManager.getInstance()
                        .AuthenticateAccount(pAccount, pSyncClient);
                }
                else
                {
                    // Any other failure hands the account back to the manager's retry path.
                    PersistentConnectionManager.getInstance()
                        .RetryAuth(pAccount, pSyncClient);
                }
            };
            log.Info("Auth retry - sending Logon API call for account [" + pAccount.Name + "]");

            // SAML accounts on machines outside an Active Directory domain send their SAML user
            // name and password explicitly. All other accounts use the parameterless send.
            if (pAccount.AuthMethod == AuthMethod.Saml &&
                !DaldeNor.CurrentEnvironment.IsPartOfActiveDirectoryDomain)
            {
                apiTask.sendAsync(pAccount.SamlUsername, pAccount.Password);
                return;
            }

            apiTask.sendAsync();
        }
    }
}
