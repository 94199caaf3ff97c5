/*
 * Keeps one persistent SyncClient per storage host, maps each client to the workspaces whose
 * events it carries, and runs the connect, authenticate, subscribe and reconnect cycle. Workspaces
 * arrive through AddConnection or the workspace factory's InitializedUpdated event. A host with no
 * client gets a new one, and that client's Connected event authenticates every logged-on account.
 * The first account that authenticates on a client subscribes that host's initialized workspaces
 * and starts routing incoming messages, while failed logins and disconnects go through bounded
 * retry counters. The Connections and authInfo dictionaries hold the per-client state, and
 * initialize must run first because it wires the factory and success handlers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Logging;
using Messaging.Client;
using Messaging.Request;
using Connection.Client;
using Connection.Proxy;
using Sync.Messaging.Messages.Request;
using Messaging.Response;

using BelnoZo.Business.Manager;
using System.Threading;
using Connection;

namespace BelnoZo.Business
{
    /// <summary>
    /// Raised with the host name of the client whose state changed.
    /// </summary>
    public delegate void PersistentConnectionEvent(string pHostName);
    /// <summary>
    /// Carries the account that could not log on and the client it was tried on, raised after the
    /// failure has been counted.
    /// </summary>
    public delegate void AccountAuthenticationFailed(Account pAccount, ISyncClient pSyncClient);

    public class PersistentConnectionManager
    {
        public event PersistentConnectionEvent Connected;
        public event PersistentConnectionEvent Disconnected;
        public event MessageReceived messageReceived;
        /// <summary>
        /// Private: only AuthenticateAccount raises it and only initialize attaches the handler, so
        /// successes are processed only between initialize and stop.
        /// </summary>
        private event AccountAuthenticationSuccess AccountAuthenticationSuccess;
        public event EventHandler<ConnectionReadyEventArgs> ConnectionReady;
        public event AccountAuthenticationFailed AccountAuthenticationFailed;

        /// <summary>
        /// Creates the single instance lazily with double-checked locking on _syncRoot; the
        /// constructor applies the bandwidth limits once.
        /// </summary>
        public static PersistentConnectionManager getInstance()
        {
            if (_instance == null)
            {
                lock (_syncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new PersistentConnectionManager();
                    }
                }
            }

            return _instance;
        }

        private readonly ILog log = LogManager.GetClassLogger(typeof(PersistentConnectionManager));        
        private PersistentConnectionManager()
        {
            UpdateBandwidthLimit();
        }

        /// <summary>
        /// Pushes the current download, upload and turnover settings into the shared bandwidth
        /// manager; it can be called again after those settings change.
        /// </summary>
        public void UpdateBandwidthLimit()
        {
            ConnectionFactory.GetBandwidthManager().SetBandwidthLimit(Settings.DownloadBytesPerSecond, 
                                                                      Settings.UploadBytesPerSecond,
                                                                      Settings.TrafficTurnoverInMinutes);
        }

        /// <summary>
        /// Must be called before workspaces are added so factory updates and authentication
        /// successes reach their handlers; calling it twice attaches each handler twice.
        /// </summary>
        public void initialize()
        {
            WorkspaceSubscriptionManager.getInstance().Initialize();
            WorkspaceFactory.getInstance().InitializedUpdated += WorkspaceFactory_InitializedUpdated;

            this.AccountAuthenticationSuccess += PersistentConnection_AccountAuthenticationSuccess;
        }

        /// <summary>
        /// Detaches the factory handler before closing the clients, so a workspace update cannot
        /// create a connection while they are being torn down.
        /// </summary>
        public void stop()
        {
            WorkspaceSubscriptionManager.getInstance().Stop();
            WorkspaceFactory.getInstance().InitializedUpdated -= WorkspaceFactory_InitializedUpdated;            

            this.AccountAuthenticationSuccess -= PersistentConnection_AccountAuthenticationSuccess;
            CloseConnections();
        }

        /// <summary>
        /// Unsubscribes every tracked workspace from its client, closes each client, then empties
        /// both per-client dictionaries.
        /// </summary>
        private void CloseConnections()
        {
            log.Info("Stopping PersistentConnectionManager: Close all Connections.");

            foreach (var client in Connections.Keys)
            {
                Connections[client].ForEach(ws => UnsubscribeWorkspaceEvents(ws, client));
                client.Close();
            }

            authInfo.Clear();
            Connections.Clear();
        }

        /// <summary>
        /// Serializes AddConnection with the delayed reconnect in ConnectHostAfterDelay, so these
        /// two paths do not create two clients for one host.
        /// </summary>
        readonly object AddLock = new object();

        public void AddConnection(Workspace ws)
        {
            lock (AddLock)
            {
                try
                {

                    // Skips null workspaces, workspaces not in the up state, and any workspace
                    // already attached to some client, so duplicate adds are ignored.
                    if (ws == null || ws.Status != Client.Vault.DriveState.enUp || Connections.Values.SelectMany(v => v).ToList().Contains(ws))
                        return;

                    // Clients are matched by the host part of the storage API URL, so all
                    // workspaces on one host share a connection.
                    var hostName = new Uri(ws.StorageApiUrl).Host;
                    // SingleOrDefault throws if two clients share a host; the catch below logs
                    // that.
                    var connection = Connections.Keys.Where(p => p.HostName.Equals(hostName)).SingleOrDefault();
                    if (connection == null)
                    {
                        // The workspace is not attached here; once the new client authenticates,
                        // the success handler subscribes the host's initialized workspaces.
                        SetupConnectionForHost(hostName);
                    }
                    else if (connection.Status == ConnectionStatus.Connected)
                    {
                        // A client that is not yet connected does nothing here; a connected one
                        // attaches the workspace only when every logged-on account for it is
                        // already authenticated on that client.
                        if (IsConnectionReadyForWorkspace(ws))
                            SubscribeWorkspaceEvents(ws, connection);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error occurred when adding persistent connection", ex);
                }

            }
        }

        /// <summary>
        /// Creates and connects a client for the host and registers it with an empty workspace
        /// list; authentication starts later from the Connected handler.
        /// </summary>
        private void SetupConnectionForHost(string pHostName)
        {
            var newConnection = new SyncClient();
            newConnection.Connected += SyncClient_Connected;
            newConnection.Disconnected += SyncClient_Disconnected;

            // The port comes from the configured server hostname, not from pHostName: a setting of
            // "host:8443" gives 8443, and one without a port gives the https default 443.
            newConnection.Connect(new ConnectionInfo()
            {
                Hostname = pHostName,
                Port = new Uri("https://" + Settings.ServerHostname).Port,
                KeepAliveSeconds = 30,
                AuthTokens = new List<string>(),
                ClientVersion = Settings.ClientVersion,
                LocationId = Settings.LocationID,
                LocationName = Settings.ComputerDescription,
                ProxySettings = null
            });

            if (!Connections.ContainsKey(newConnection))
                Connections.Add(newConnection, new List<Workspace>());
        }


        /// <summary>
        /// Per-host count of consecutive reconnect attempts; the entry is removed when a client for
        /// that host raises Connected.
        /// </summary>
        private readonly Dictionary<string, int> _connectionRetries = new Dictionary<string, int>();
        /// <summary>
        /// The first disconnect stores 0 and later ones increment it; each waits 5 seconds,
        /// blocking the caller, then reconnects and returns true. When 2 is already stored, which
        /// is the fourth disconnect with no Connected in between, the counter is dropped and a
        /// reconnect is scheduled after 300 seconds without waiting, returning false.
        /// </summary>
        private bool RetryConnection(string pHostName)
        {
            var retry = true;

            if (_connectionRetries.ContainsKey(pHostName))
            {
                if (_connectionRetries[pHostName] >= 2)
                {
                    log.Info($"SyncClient for host [{pHostName}] could not reconnect after 3 attempts. Retrying in 5 minutes...");
                    _connectionRetries.Remove(pHostName);
                    ConnectHostAfterDelay(pHostName, 300);
                    return false;
                }
                else
                {
                    _connectionRetries[pHostName]++;
                }
            }
            else
            {
                _connectionRetries.Add(pHostName, 0);
            }

            // The stored count is zero-based, so the logged attempt is one higher: a stored 1 logs
            // attempt 2.
            var actualTry = _connectionRetries[pHostName] + 1;
            log.Info($"SyncClient was disconnected. Retrying PersistentConnection for host [{pHostName}] (attempts: {actualTry})");
            ConnectHostAfterDelay(pHostName, 5).Wait();

            return retry;
        }


        /// <summary>
        /// Rechecks under AddLock after the delay so a client created meanwhile for the host, for
        /// example by AddConnection, is not duplicated.
        /// </summary>
        private async Task ConnectHostAfterDelay(string pHostName, int pSecondsDelay)
        {
            await Task.Delay(pSecondsDelay * 1000);
            lock (AddLock)
            {
                if (Connections.Keys.Where(s => s.HostName == pHostName).Any())
                    return;

                SetupConnectionForHost(pHostName);
            }
        }

        /// <summary>
        /// Passes only workspaces in the up state; AddConnection checks that again.
        /// </summary>
        public void AddConnectionsForAccount(Account pAccount)
        {
            var workspaces = WorkspaceFactory.getInstance().getActiveOrSuspendedForAccount(pAccount);
            foreach (var ws in workspaces.Where(ws => ws.Status == Client.Vault.DriveState.enUp))
                AddConnection(ws);
        }


        /// <summary>
        /// Removes a SyncClient for respective workspace.
        /// </summary>
        /// <param name="pWs"></param>
        private void RemoveConnection(Workspace pWs)
        {
            try
            {
                var objConn = GetSyncClientForWorkspace(pWs);

                if (objConn != null)
                {
                    UnsubscribeWorkspaceEvents(pWs, objConn);

                    // The client is dropped once its last workspace is removed: it leaves both
                    // dictionaries first and is closed on a worker thread, so this call does not
                    // wait for the close.
                    if (Connections[objConn].Count == 0)
                    {
                        log.Info("Persistent connection is no longer used by any workspace: Close it.");

                        Connections.Remove(objConn);
                        authInfo.Remove(objConn);

                        Task.Run(() =>
                        {
                            objConn.Close();
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error occurred when removing persistent connection", ex);
            }
        }

        /// <summary>
        /// Informs the subscription manager only when the workspace is newly added, keeping each
        /// list free of duplicates; the client must already be a key in Connections or the indexer
        /// throws.
        /// </summary>
        private void SubscribeWorkspaceEvents(Workspace pWorkspace, ISyncClient pConnectionClient)
        {
            if (!Connections[pConnectionClient].Contains(pWorkspace))
            {
                WorkspaceSubscriptionManager.getInstance().SubscribeToWorkspaceEvents(pWorkspace);
                Connections[pConnectionClient].Add(pWorkspace);
            }
        }

        /// <summary>
        /// Informs the subscription manager only if the workspace was in this client's list, so
        /// repeated removals are harmless.
        /// </summary>
        private void UnsubscribeWorkspaceEvents(Workspace pWorkspace, ISyncClient pConnectionClient)
        {
            if (Connections[pConnectionClient].Contains(pWorkspace))
            {
                WorkspaceSubscriptionManager.getInstance().UnsubscribeFromWorkspaceEvents(pWorkspace);
                Connections[pConnectionClient].Remove(pWorkspace);
            }
        }

        /// <summary>
        /// Status Connected says nothing about authentication, which is tracked separately in
        /// authInfo and each client's AuthContext.
        /// </summary>
        public List<ISyncClient> GetConnectedClients()
        {
            return Connections.Keys.Where(client => client != null && client.Status == ConnectionStatus.Connected).ToList();
        }

        /// <summary>
        /// Returns null for a null workspace or for a host with no client.
        /// </summary>
        public ISyncClient GetSyncClientForWorkspace(Workspace pWs)
        {
            if (pWs != null)
            {
               return Connections.Keys.Where(p => p.HostName.Equals(new Uri(pWs.StorageApiUrl).Host)).SingleOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Returns true if tghe pair (ws, wsOwner) exist in the persistent connection.
        /// </summary>
        /// <param name="pWorkspace">Workspace.</param>
        /// <returns>If connection is ready to communicate workspace content events.</returns>
        public bool IsConnectionReadyForWorkspace(Workspace pWorkspace)
        {
            var objClient = GetSyncClientForWorkspace(pWorkspace);
            if (objClient == null || objClient.Status != ConnectionStatus.Connected)
                return false;

            var allAccounts = AccountFactory.getInstance().getAllLoggedOnAccountStringsByWorkspaceName(pWorkspace.Name);
            var syncClientAccounts = objClient.AuthContext.GetAccounts();
            // All is true on an empty sequence, so a workspace with no logged-on accounts counts
            // as ready as soon as its client is connected.
            return allAccounts.All(a => syncClientAccounts.Contains(a));
        }

        #region Authentication Methods

        /// <summary>
        /// Resets the client's auth record on each Connected, then authenticates the logged-on
        /// accounts one by one on this thread. With no logged-on accounts it returns before
        /// creating that record, so the success and retry handlers, which look the record up,
        /// ignore this client.
        /// </summary>
        private void Authenticate(ISyncClient pClient)
        {
            //Get users.. authenticate each and subscribe them..
            var loggedInAccounts = AccountFactory.getInstance().getLoggedOnAccounts();
            if (loggedInAccounts.Count == 0)
                return;

            authInfo[pClient] = new SyncClientConnectionInfo
            {
                AuthenticatedAccounts = new List<string>(),
                AuthRetries = new Dictionary<string, int>()
            };


            foreach (Account objAccount in loggedInAccounts)
            {
                AuthenticateAccount(objAccount, pClient);
            }
        }

        public bool AuthenticateAccount(Account pAccount, ISyncClient pSyncClient)
        {
            try
            {
                log.Info("Authenticating user: " + pAccount.ServerUserName);
                if (string.IsNullOrWhiteSpace(pAccount.Token))
                    throw new Exception("Account Logon token was not set yet");

                // Waits on the request for at most the configured timeout; a timeout and a missing
                // token both end in the catch, which counts a retry.
                if (!pSyncClient.Request<ACK>(new Auth(pAccount.Token)).Wait(Settings.WebRequestTimeOut))
                    throw new Exception("Auth message timed out.");

                // The account enters the client's auth context before the success event, and
                // IsConnectionReadyForWorkspace reads that context.
                pSyncClient.AuthContext.Add(pAccount.ServerUserName, pAccount.Token);

                log.Info("Authentication was successful for: " + pAccount.ServerUserName);
                AccountAuthenticationSuccess?.Invoke(pAccount, pSyncClient);
            }
            catch (Exception ex)
            {
                log.Error("Persistent connection authentication failed for user: " + pAccount.ServerUserName + " \n --> " + ex.Message);
                log.Info($"SyncClient Authentication failed! Retrying auth for user {pAccount.ServerUserName}");
                RetryAuth(pAccount, pSyncClient);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counts failures per account on each client: the first stores 0, then 1, then 2, and each
        /// of these sleeps 5 seconds on the caller's thread and raises AccountAuthenticationFailed.
        /// A failure with 2 already stored, the fourth, closes the client and drops it from both
        /// dictionaries instead. If the client has no auth record, nothing happens.
        /// </summary>
        public void RetryAuth(Account pAccount, ISyncClient pSyncClient)
        {
            if (!authInfo.ContainsKey(pSyncClient))
            {
                log.Info($"Won't retry Auth for user {pAccount.Name} - connection not found in auth info collection");
                return;
            }

            if (authInfo[pSyncClient].AuthRetries.ContainsKey(pAccount.ServerUserName))
            {
                if (authInfo[pSyncClient].AuthRetries[pAccount.ServerUserName] >= 2)
                {
                    log.Info($"Auth for user {pAccount.Name} failed multiple times. Closing connection...");
                    pSyncClient.Close();
                    Connections.Remove(pSyncClient);
                    authInfo.Remove(pSyncClient);
                    return;
                }
                else
                {
                    authInfo[pSyncClient].AuthRetries[pAccount.ServerUserName]++;
                }
            }
            else
            {
                authInfo[pSyncClient].AuthRetries.Add(pAccount.ServerUserName, 0);
            }

            Thread.Sleep(5000);
            AccountAuthenticationFailed?.Invoke(pAccount, pSyncClient);
        }

        /// <summary>
        /// Authenticates the account on each client that lacks it; iterates a copy of the keys
        /// because a failed attempt can remove a client from Connections.
        /// </summary>
        public void AuthenticateAccount(Account pAccount)
        {
            foreach (var client in Connections.Keys.ToList())
            {
                if (!client.AuthContext.ContainsAccount(pAccount.ServerUserName))
                    AuthenticateAccount(pAccount, client);
            }
        }

        /// <summary>
        /// Removes the account from each client's auth context and auth record; the clients
        /// themselves stay open.
        /// </summary>
        public void UnauthenticateAccount(Account pAccount)
        {
            try
            {
                foreach (var client in Connections.Keys.ToList())
                {
                    client.AuthContext.RemoveAccount(pAccount.ServerUserName);

                    if (authInfo.ContainsKey(client))
                        authInfo[client].AuthenticatedAccounts.Remove(pAccount.ServerUserName);
                }
            }
            catch (Exception ex)
            {
                log.Info($"Could not remove authentication for account [{pAccount.Name}] -- SyncClient probably already removed: {ex.Message}");
            }
        }

        #endregion

        /// <summary>
        /// The first success on a client, seen as an empty AuthenticatedAccounts list, subscribes
        /// the host's initialized workspaces, attaches the message handler and raises Connected.
        /// Every success then records the account, clears its retry counter and raises
        /// ConnectionReady.
        /// </summary>
        private void PersistentConnection_AccountAuthenticationSuccess(Account pAccount, ISyncClient pSyncClient)
        {
            if (!authInfo.ContainsKey(pSyncClient))
                return;

            if (authInfo[pSyncClient].AuthenticatedAccounts.Count == 0)
            {
                log.Info("SyncClient Authenticated: Subscribing to events..");
                // Subscribe to events for all Workspaces in this connection.
                var hostWorkspaces = WorkspaceFactory.getInstance().getInitialized()
                    .Where(ws => new Uri(ws.StorageApiUrl).Host.Equals(pSyncClient.HostName)).ToList();
                foreach (var workspace in hostWorkspaces)
                    SubscribeWorkspaceEvents(workspace, pSyncClient);
                pSyncClient.MessageReceived += SyncClient_messageReceived;

                try
                {
                    // Exceptions from subscribers are swallowed so a failing handler cannot stop
                    // the account from being recorded below.
                    Connected?.Invoke(pSyncClient.HostName);
                }
                catch (Exception) { }
            }

            authInfo[pSyncClient].AuthenticatedAccounts.Add(pAccount.ServerUserName);
            authInfo[pSyncClient].AuthRetries.Remove(pAccount.ServerUserName);

            try
            {
                // Subscriber exceptions are swallowed here as well.
                ConnectionReady?.Invoke(this, new ConnectionReadyEventArgs(pSyncClient.HostName));
            }
            catch (Exception)
            {
            }
        }

        #region Client Events
        /// <summary>
        /// Per-client authentication state, created by Authenticate and removed together with the
        /// client; the auth handlers ignore clients without an entry.
        /// </summary>
        private readonly Dictionary<ISyncClient, SyncClientConnectionInfo> authInfo = new Dictionary<ISyncClient, SyncClientConnectionInfo>();

        /// <summary>
        /// Detaches itself so a client authenticates only once; a reconnect creates a new client
        /// with fresh handlers.
        /// </summary>
        private void SyncClient_Connected(ISyncClient pClient)
        {
            pClient.Connected -= SyncClient_Connected;
            _connectionRetries.Remove(pClient.HostName);

            log.Info("SyncClient Connected event raised: Authenticating client..");
            Authenticate(pClient);
        }

        /// <summary>
        /// Drops the client from both dictionaries, discarding its workspace list, then raises
        /// Disconnected and starts the reconnect cycle, which blocks this handler for the 5-second
        /// delay.
        /// </summary>
        private void SyncClient_Disconnected(ISyncClient pClient)
        {
            log.Info("SyncClient Disconnected event raised!");

            Connections.Remove(pClient);
            authInfo.Remove(pClient);

            Disconnected?.Invoke(pClient.HostName);
            pClient.Disconnected -= SyncClient_Disconnected;

            pClient.Connected -= SyncClient_Disconnected;
            pClient.MessageReceived -= SyncClient_messageReceived;

            RetryConnection(pClient.HostName);
        }

        /// <summary>
        /// Connects workspaces that come up and detaches unmounted or disabled ones; other states
        /// are ignored.
        /// </summary>
        private void WorkspaceFactory_InitializedUpdated(Workspace workspace)
        {
            if (workspace.Status == Client.Vault.DriveState.enUp)
            {
                AddConnection(workspace);
            }
            else if (workspace.Status == Client.Vault.DriveState.enUnmounted || workspace.Status == Client.Vault.DriveState.enDisabled)
            {
                RemoveConnection(workspace);
            }
        }

        /// <summary>
        /// Forwards each incoming request to the message handler; attached only after the first
        /// account authenticates on the client.
        /// </summary>
        private async void SyncClient_messageReceived(ISyncClient pClient, IRequestMessage pMessage)
        {
            await Messaging.MessageHandler.Handle(pClient, pMessage);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Maps each client to the workspaces whose events it carries; a workspace is in at most
        /// one list because AddConnection rejects workspaces already tracked.
        /// </summary>
        readonly Dictionary<ISyncClient, List<Workspace>> Connections = new Dictionary<ISyncClient, List<Workspace>>();
        private static PersistentConnectionManager _instance = null;
        private static readonly object _syncRoot = new object();
        #endregion
    }
}
