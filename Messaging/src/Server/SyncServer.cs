/*
 * Runs one process-wide listener that wraps each incoming connection in a SyncClient, keeps
 * Client-role connections in a shared, locked list and passes their requests on through the
 * messageReceived event. Start gets the server from ConnectionFactory and hooks its events before
 * listening. Stop sets a flag that makes HandleConnection ignore later connections. When a client
 * reports its info, other clients with the same LocationID are closed. A disconnect unhooks that
 * client's handlers and removes it from the list. A port already in use at start, or any listener
 * state change, ends the process.
 */
using Logging;
using Messaging.Client;
using Messaging.Enum;
using Messaging.Request;
using Newtonsoft.Json;
using SSLTcpLib;
using SSLTcpLib.Client;
using SSLTcpLib.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace Messaging.Server
{
    public static class SyncServer
    {
        #region Interface

        public static void Start(int pPort, int pKeepAliveSeconds)
        {
            Log.Info("Starting server...");

            _objSyncServer = ConnectionFactory.GetServer();

            _objSyncServer.ClientConnected += _objSyncServer_clientConnected;
            _objSyncServer.StateChanged += _objSyncServer_StateChanged;

            try
            {
                // Listens on all interfaces; only the address-in-use socket error is caught here,
                // and any other exception reaches the caller.
                _objSyncServer.Start(IPAddress.Any, pPort, pKeepAliveSeconds);
            }
            catch (SocketException re) when (re.SocketErrorCode == SocketError.AddressAlreadyInUse)
            {
                Log.Error("Socket already in use, closing...");
                // The socket's native error code becomes the process exit code.
                Environment.Exit(re.NativeErrorCode);
            }
        }

        public static void Stop()
        {
            Log.Info("Shutting down server");

            // Set before stopping, so connections that arrive during shutdown are dropped instead
            // of registered.
            isShuttingDown = true;

            // If Start never ran, the listener is null and no stop is attempted.
            _objSyncServer?.Stop();

            Log.Info("Server shutdown: Done");
        }

        #endregion Interface

        #region Members

        private static readonly ILog Log = LogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Handlers on connection callbacks share this list; every add, remove and snapshot here
        /// locks the list itself.
        /// </summary>
        public static List<ISyncClient> _lstClients = new List<ISyncClient>();

        public static IServerConnection _objSyncServer;

        /// <summary>
        /// Incremented for each registered Client connection and never decremented on disconnect,
        /// so it counts connections since start.
        /// </summary>
        public static int _totalClientConnectionCounter = 0;

        private static bool isShuttingDown = false;

        #endregion Members

        #region Events

        /// <summary>
        /// Raised for each request from any registered client, with the sending client as the first
        /// argument; nothing is invoked when there are no subscribers.
        /// </summary>
        public static event MessageReceived messageReceived;

        #endregion Events

        #region ConnectionManagment

        private static void _objSyncServer_clientConnected(IClientConnection pClient)
        {
            Log.Debug("New client connection " + pClient.ID.ToString());

            HandleConnection(pClient, AuthType.Client);
        }

        private static void HandleConnection(IClientConnection pClient, AuthType pAuthType)
        {
            if (isShuttingDown)
            {
                return;
            }

            try
            {
                SyncClient objSyncClient = new SyncClient(pClient);
                // The role is set right after wrapping; later handlers read it to decide whether
                // the client is tracked.
                objSyncClient.AuthContext.Type = pAuthType;

                if (objSyncClient.Status == ConnectionStatus.Connected)
                {
                    // Server-role connections get no handlers and stay out of the list;
                    // connections from clientConnected always arrive as Client.
                    if (pAuthType != AuthType.Server)
                    {
                        Log.Debug("New client connection " + pClient.ID.ToString());
                        objSyncClient.Disconnected += ObjSyncClient_disconnected;
                        objSyncClient.MessageReceived += objSyncClient_messageReceived;
                        objSyncClient.ClientInfoChanged += SyncClient_clientInfoChanged;

                        lock (_lstClients)
                        {
                            _lstClients.Add(objSyncClient);
                        }

                        _totalClientConnectionCounter++;

                        Log.Debug("Current client connections: " + _lstClients.Count.ToString());
                    }
                }
                else
                {
                    Log.Warn("Client " + objSyncClient.ID.ToString() + " connected but disconnected right away?, error establishing connection?");
                }
            }
            catch (Exception ex)
            {
                // A failure while wrapping or registering one connection is logged and swallowed,
                // so it does not escape the server's connection callback.
                Log.Error("Failed to create new client connection for client " + pClient.ID.ToString() + " - Ignoring..", ex);
            }
        }

        private static void SyncClient_clientInfoChanged(ISyncClient pClient)
        {
            if (pClient.ClientInfo != null && pClient.AuthContext.Type == AuthType.Client)
            {
                ISyncClient[] clients;
                lock (_lstClients)
                {
                    // The list is copied under the lock, so it can be iterated while Close runs
                    // and the disconnect handler removes entries.
                    clients = _lstClients.ToArray();
                }

                //Check for double connections from same client if ident info recived and disconnect
                foreach (var client in clients.Where(c => c.ClientInfo != null && c.ClientInfo.LocationID == pClient.ClientInfo.LocationID && c != pClient).ToArray())
                {
                    Log.Info("Closing client " + pClient.ClientInfo.LocationID + " locationid already in use");
                    // The earlier connection is closed and the newly identified one stays: if A
                    // and then B report location X, A is closed.
                    client.Close();
                }
            }
        }

        private static void objSyncClient_messageReceived(ISyncClient pClient, IRequestMessage pMessage)
        {
            messageReceived?.Invoke(pClient, pMessage);
        }

        private static void ObjSyncClient_disconnected(ISyncClient pClient)
        {
            // Handlers are unhooked first, so a closed client stops feeding messages or repeated
            // disconnects into the server.
            pClient.Disconnected -= ObjSyncClient_disconnected;
            pClient.MessageReceived -= objSyncClient_messageReceived;

            if (pClient.AuthContext.Type == AuthType.Client)
            {
                // Only Client-role clients were hooked for info changes and added to the list, so
                // only they are cleaned up here.
                pClient.ClientInfoChanged -= SyncClient_clientInfoChanged;

                lock (_lstClients)
                {
                    Log.Debug("Client disconnected " + pClient.ID.ToString());
                    _lstClients.Remove(pClient);
                    Log.Debug("Current client connections " + _lstClients.Count.ToString());
                }
            }
        }

        private static void _objSyncServer_StateChanged(object sender, EventArgs e)
        {
            // Every state change is treated as the listener stopping, without checking the new
            // state, and the process exits with code 1.
            Log.Fatal("Server is not listening anymore, exiting...");
            Environment.Exit(1);
        }

        #endregion ConnectionManagment
    }
}
