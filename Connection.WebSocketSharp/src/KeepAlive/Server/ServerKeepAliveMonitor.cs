/*
 * Tracks registered clients in a concurrent dictionary keyed by ID, each with a last-alive
 * timestamp. A repeating timer checks every entry at elapseInterval. A client counts as expired
 * only when its timestamp is older than ExpirationInterval and both IsAlive and Ping fail. All
 * expired clients from one tick are reported in a single TimeoutReceived event. Callers refresh
 * timestamps through KeepClientAlive, and a client's Disconnected event removes it. The timer
 * starts when a connection is added and stops when the last one is removed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Timers;
using Connection.Client;
using Connection.WebSocketSharp.Client;

namespace Connection.WebSocketSharp.KeepAlive.Server
{
    internal class ServerKeepAliveMonitor : System.IDisposable, IServerKeepAliveMonitor
    {
        #region ISupervisor
        /// <summary>
        /// Event triggered by the keepAliveTimer 
        /// </summary>
        public event EventHandler<KeepAliveTimeOut> TimeoutReceived;
        #endregion

        #region Variables

        /// <summary>
        /// A concurrent dictionary is used because adds, removals from Disconnected handlers and
        /// the timer-thread scan can all run at the same time.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, SyncConnectionExpiration> expirations = new ConcurrentDictionary<Guid, SyncConnectionExpiration>();
        private System.Timers.Timer keepAliveTimer = null;
        private bool disposed = false;
        #endregion

        #region Constructor/destructor

        public ServerKeepAliveMonitor(System.TimeSpan elapseInterval, System.TimeSpan expirationInterval) : base()
        {
            // ExpirationInterval is static, so each new monitor changes the interval for every
            // entry, including entries held by other monitors.
            SyncConnectionExpiration.ExpirationInterval = expirationInterval;
            this.keepAliveTimer = new System.Timers.Timer()
            {
                AutoReset = true,
                Interval = elapseInterval.TotalMilliseconds
            };
            // AutoReset makes the check repeat; for example, a 30-second elapseInterval gives a
            // 30000 ms period.
            this.keepAliveTimer.Elapsed += (s, e) => OnTimerElapsed(s, e);
        }

        #region Dispose pattern
        public void Dispose()
        {
            this.Dispose(true);
            global::System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Clear runs before the disposed check, so every Dispose call, including the one from
            // the finalizer, empties the dictionary.
            expirations.Clear();
            if (disposed)
                return;

            if (disposing)
            {
                if (this.keepAliveTimer == null)
                    return;
                try
                {
                    this.keepAliveTimer.Stop();
                    this.keepAliveTimer.Dispose();
                    this.keepAliveTimer = null;
                }
                catch
                {
                    // don't handle the cleanup exceptions
                }
            }

            this.disposed = true;
        }

        ~ServerKeepAliveMonitor()
        {
            this.Dispose(false);
        }
        #endregion

        #endregion

        #region Public methods
        /// <summary>
        /// Adds a new client connection to the keepAliveMonitor
        /// </summary>
        /// <param name="client"></param>
        public void AddConnection(IWebSocketSharpClientConnection client)
        {
            // Adding a client that is already registered keeps its original timestamp and does not
            // subscribe the handler again. TryAdd decides the outcome if two threads add the same
            // ID at once.
            if (!expirations.ContainsKey(client.ID) && expirations.TryAdd(client.ID, new SyncConnectionExpiration(client)))
            {
                client.Disconnected += Client_disconnected;
            }

            // Starts polling once at least one client is tracked. keepAliveTimer is null after
            // Dispose, so this must not be called afterwards.
            if (!expirations.IsEmpty && !keepAliveTimer.Enabled)
                Start();
        }

        private void Client_disconnected(IClientConnection pClient, string pReason)
        {
            this.RemoveConnection(pClient);
        }

        private void RemoveConnection(IClientConnection client)
        {
            // IDs that are not tracked are ignored.
            expirations.TryRemove(client.ID, out SyncConnectionExpiration removedTime);
            // The null-conditional call lets this run after disposal without touching the timer.
            if (expirations.IsEmpty && keepAliveTimer?.Enabled == true)
                Stop();
        }

        /// <summary>
        /// Resets of all connections
        /// </summary>
        public void Reset()
        {
            // Restarts the polling interval only; client timestamps are left unchanged.
            try
            {
                this.Stop();
                this.Start();
            }
            catch (Exception)
            {
            }
        }

        public void Start()
        {
            if (keepAliveTimer != null)
                keepAliveTimer.Start();
        }

        /// <summary>
        /// Stops the keep alive monitor
        /// </summary>
        public void Stop()
        {
            if (keepAliveTimer != null)
                keepAliveTimer.Stop();
        }

        public void KeepClientAlive(IWebSocketSharpClientConnection client)
        {
            KeepClientAlive(client.ID);
        }

        public void KeepClientAlive(Guid id)
        {
            // IDs that are not tracked, such as clients already removed, are ignored.
            if (expirations.TryGetValue(id, out SyncConnectionExpiration connectionTimes))
            {
                connectionTimes.Update();
            }
        }
        #endregion

        #region Privates
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // One timestamp is taken for the whole scan, so every entry is compared against the
            // same moment.
            DateTime lNow = DateTime.Now;
            List<IWebSocketSharpClientConnection> expiredClients = new List<IWebSocketSharpClientConnection>();
            // Enumerating a ConcurrentDictionary while it changes does not throw, but clients
            // added or removed during the scan may or may not be seen.
            foreach (SyncConnectionExpiration conTime in expirations.Select(kv => kv.Value))
            {
                // Short-circuit evaluation means IsAlive and Ping run only for stale entries. For
                // example, with a 300 s interval, a client last seen 301 s ago whose IsAlive and
                // Ping both return false is added to the list. A blocking Ping delays the rest of
                // the scan.
                if (conTime.HasExpired(lNow) && !conTime.Client.IsAlive() && !conTime.Client.Ping())
                    expiredClients.Add(conTime.Client);
            }
            // No event is raised on a tick that finds no expired clients.
            if (expiredClients.Count > 0)
                TimeoutReceived?.Invoke(this, new KeepAliveTimeOut(expiredClients));
        }
        #endregion
    }

    /// <summary>
    /// Bounds the connection and its last received singal.
    /// </summary>
    internal class SyncConnectionExpiration
    {
        /// <summary>
        /// Defaults to 300 seconds until a ServerKeepAliveMonitor constructor overwrites it.
        /// </summary>
        public static TimeSpan ExpirationInterval = TimeSpan.FromSeconds(300);
        public IWebSocketSharpClientConnection Client { get; private set; }
        /// <summary>
        /// Set at construction, so a newly added client gets a full interval before it can expire.
        /// </summary>
        public DateTime LastAliveSingal { get; private set; } = System.DateTime.Now;

        public SyncConnectionExpiration(IWebSocketSharpClientConnection client)
        {
            this.Client = client;
        }

        public bool HasExpired(DateTime now)
        {
            // The comparison is strict: a client last seen exactly ExpirationInterval ago has not
            // yet expired.
            return now - LastAliveSingal > ExpirationInterval;
        }

        public void Update()
        {
            LastAliveSingal = DateTime.Now;
        }

        public void Update(DateTime dateTime)
        {
            LastAliveSingal = dateTime;
        }
    }
}
