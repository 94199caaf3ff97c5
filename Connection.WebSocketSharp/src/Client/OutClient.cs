/*
 * Implements a client-only websocket connection. Connect builds a wss WebSocket with TLS 1.2,
 * handshake headers and an optional proxy, maps the library's events onto Connected, Disconnected
 * and DataReceived, and opens the connection asynchronously. Once the connection opens, a one-shot
 * ClientKeepAliveMonitor counts down KeepAliveSeconds; sending data or receiving a binary frame
 * restarts the countdown. If the countdown ends, a ping is sent on a worker thread and the
 * connection is closed if the ping fails. A cancellation source created per Connect acts as the
 * closed flag, so Close shuts down the socket at most once per connection.
 */
using Connection.Client;
using Connection.Proxy;
using Connection.WebSocketSharp.KeepAlive.Client;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using WebSocketSharp;
using WebSocketSharp.Bandwidth;
using System.Net.Security;

namespace Connection.WebSocketSharp.Client
{
    internal class OutClient: IWebSocketSharpClientConnection
    {
        /// <summary>
        /// Serialises Close, which can run from user code, from the keep-alive worker task and from
        /// the monitor start-up failure path.
        /// </summary>
        private readonly object CloseLock = new object();

        #region Properties
        public Guid ID { get; } = Guid.NewGuid();

        /// <summary>
        /// Always reports loopback, whatever host Connect was given.
        /// </summary>
        public IPAddress IP => IPAddress.Loopback;
        #endregion

        private ClientKeepAliveMonitor _objKeepAliveMonitor = null;

        /// <summary>
        /// Keeps a second timeout from starting another ping task while one is still running; it is
        /// cleared in the task's finally block.
        /// </summary>
        private bool _blnProcessingKeepAlive = false;

        #region Implementation of IClient

        /// <summary>
        /// Stays null until Connect runs, so calling GetStatus, IsAlive, Send or Ping before
        /// Connect throws NullReferenceException.
        /// </summary>
        private WebSocket Connection = null;

        #region Events

        /// <summary>
        /// A copy of CancellationSource.Token; Close reads it as the "already closed" flag.
        /// </summary>
        private CancellationToken CancellationToken;
        private CancellationTokenSource CancellationSource;
        public event ConnectionHandler Connected;
        public event DisconnectedEventHandler Disconnected;
        public event DataTransfer DataReceived;
        public event ConnectionError Error;

        #endregion

        public ConnectionStatus GetStatus()
        {
            // Every state except Open, including Connecting and Closing, is reported as Closed.
            return (Connection.ReadyState != WebSocketState.Open) ? ConnectionStatus.Closed : ConnectionStatus.Connected;
        }

        public bool IsAlive()
        {
            return Connection.CheckConnectionActivity();
        }

        /// <summary>
        /// Sends data over the established websocket connection.
        /// </summary>
        /// <param name="pData"></param>
        public void Send(byte[] pData)
        {
            // No completion callback is given, so this returns before the data has been sent.
            Connection.SendAsync(pData, null);
            // Outgoing traffic counts as activity and postpones the next keep-alive ping.
            ResetTimer();
        }

        public void Close()
        {
            lock(CloseLock)
            {
                // A null source means Connect never ran. A cancelled token means OnClose, OnError
                // or an earlier Close already ended the connection, so Connection.Close is not
                // called a second time.
                if (CancellationSource != null)
                    if (!CancellationToken.IsCancellationRequested)
                    {
                        CancellationSource.Cancel();
                        Connection.Close();
                    }

                // The monitor is disposed even when the socket was already closed, so calling
                // Close after OnClose still stops the keep-alive timer.
                if (_objKeepAliveMonitor != null)
                {
                    _objKeepAliveMonitor.Dispose();
                    _objKeepAliveMonitor = null;
                }
            }
        }

        /// <summary>
        /// pings the server.
        /// </summary>
        /// <returns>true if it successfully receives a pong and false otherwise.</returns>
        public bool Ping()
        {
            // Blocks until a pong arrives or the library gives up; the keep-alive task and
            // ServerKeepAliveMonitor both rely on this result.
            return Connection.Ping();
        }

        public void Connect(ConnectionInfo connectionInfo)
        {
            // Dispose the old cancellation source if there is one and create a new one
            CancellationSource?.Dispose();
            // A fresh source is needed because the previous one may already be cancelled, which
            // would make Close skip closing the new socket.
            CancellationSource = new CancellationTokenSource();
            CancellationToken = CancellationSource.Token;

            // Instantiate a new websocket connection.
            Connection = new WebSocket(String.Format("wss://{0}:{1}/api/storage/SyncServer", connectionInfo.Hostname, connectionInfo.Port));
            // Limits the handshake to TLS 1.2 only.
            Connection.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12;
            // Add custom headers for handshake
            Connection.ExtraHeaders = new System.Collections.Generic.Dictionary<string, string>() { { "x-Location-Id", connectionInfo.LocationId.ToString() }
                                                                                                    , { "x-Client-Version", connectionInfo.ClientVersion.ToString() }
                                                                                                    , { "x-Location-Name", connectionInfo.LocationName } };
            // Turns on monitoring in the shared BandwidthConfig, the same singleton that
            // BandwidthManager writes limits to.
            BandwidthConfig.Instance.MonitoringEnabled = true;

            // Set proxy settings if provided
            if (connectionInfo.ProxySettings != null)
            {
                // The proxy settings are converted through ProxySettingsExtensions.
                Connection.SetProxy(connectionInfo.ProxySettings.GetWebSocketSharpProxySettings());
            }

            // Events subscription
            Connection.OnOpen += (sender, e) =>
            {
                // The monitor starts only after the handshake succeeds, so the inactivity
                // countdown runs from the moment the connection opens.
                StartKeepAliveMonitor(connectionInfo.KeepAliveSeconds);
                Connected?.Invoke(this);
            };
            Connection.OnMessage += (sender, e) => HandleMessageEvent(e);
            Connection.OnError += (sender, ex) => {
                // Closing and cancelling here makes a later Close find the token cancelled and
                // skip closing the socket again.
                Connection.Close();
                CancellationSource.Cancel();
                // For example, an error message "x" with an inner exception adds ": x", then a
                // newline, the inner message and its stack trace; a null argument adds nothing.
                string lStrErrDetails = (ex != null ? ": " + ex.Message + (ex.Exception != null ? "\n" + ex.Exception.Message + "\n" + ex.Exception.StackTrace : "") : "");
                Disconnected?.Invoke(this, "SSLTcpClient raised onError" + lStrErrDetails);
            };
            // OnClose also cancels the token, so Close afterwards only disposes the monitor.
            Connection.OnClose += (sender, e) => { CancellationSource.Cancel(); Disconnected?.Invoke(this, "SSLTcpClient raised onClose: " + e.Reason); };

            //Open the connection asynchoneously.
            Connection.ConnectAsync();

        }
        #region Event handlers
        /// <summary>
        /// Only binary frames count as activity and are forwarded. Ping and text frames are
        /// ignored, so they do not restart the keep-alive countdown.
        /// </summary>
        private void HandleMessageEvent(MessageEventArgs e)
        {
            if (e.IsPing)
            {
            }
            else if (e.IsBinary) // if binary
            {
                ResetKeepAliveTimer();
                DataReceived?.Invoke(this, e.RawData);
            }
            else if (e.IsText) // if text
            {
            }
        }
        #endregion
        #endregion

        #region Implementation of IWebSocketSharpClientConnection
        /// <summary>
        /// Starts the keep alive monitor.
        /// </summary>
        /// <param name="pKeepAliveSeconds"></param>
        private void StartKeepAliveMonitor(int pKeepAliveSeconds)
        {
            // Any failure while building or starting the monitor is reported through Disconnected,
            // and the connection is then closed.
            try
            {
                // OnOpen can fire again after a reconnect, so the previous monitor is disposed
                // before it is replaced.
                if (_objKeepAliveMonitor != null)
                {
                    _objKeepAliveMonitor.Dispose();
                }
                // Converts seconds to milliseconds; for example, 30 becomes 30000.
                _objKeepAliveMonitor = new ClientKeepAliveMonitor(pKeepAliveSeconds * 1000);
                _objKeepAliveMonitor.TimeoutReceived += (sender, e) =>
                {
                    // If not already processing a KeepAlive event then do so on a seperate thread
                    if (_blnProcessingKeepAlive == false)
                    {
                        _blnProcessingKeepAlive = true;

                        // Stop the keep alive thread and run the Ping command in a separate thread
                        _objKeepAliveMonitor.Stop();

                        // Runs the blocking ping off the timer's thread.
                        Task.Run(() =>
                        {
                            try
                            {
                                // A failed ping or an exception raises Disconnected
                                // and closes. A NullReferenceException is taken to mean the client
                                // was already closed.
                                if (!Ping())
                                {
                                    // Disconnected is raised before Close, so handlers can still
                                    // see the connection in its current state.
                                    Disconnected?.Invoke(this, "KeepAlive ping received no pong.");
                                    Close();
                                    return;
                                }

                                // Reset the timer
                                _objKeepAliveMonitor?.Reset();
                            }
                            catch (NullReferenceException)
                            {
                                Disconnected?.Invoke(this, "NullRef exception during KeepAlive connection activity/ping check: client was already closed.");
                                Close();
                            }
                            catch (Exception ex)
                            {
                                Disconnected?.Invoke(this, "Exception when sending ping: " + ex.Message);
                                Close();
                            }
                            finally
                            {
                                // Clearing the flag here, on every path, lets the next timeout
                                // start another ping.
                                _blnProcessingKeepAlive = false;
                            }
                        });
                    }
                };

                _objKeepAliveMonitor.Start();
            }
            catch (Exception ex)
            {
                Disconnected?.Invoke(this, String.Format("Failed to start keepalive monitor for {0} ({1}) closing connection...", ID, ex.Message));
                Close();
            }
        }
        #endregion

        /// <summary>
        /// Restarting the one-shot timer begins the full countdown again. The null-conditional call
        /// does nothing before the connection opens or after Close.
        /// </summary>
        protected void ResetTimer()
        {
            _objKeepAliveMonitor?.Reset();
        }

        /// <summary>
        /// Has the same effect as ResetTimer; it is called for incoming binary frames.
        /// </summary>
        protected void ResetKeepAliveTimer()
        {
            ResetTimer();
        }
    }
}
