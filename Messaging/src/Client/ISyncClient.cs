using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Connection;
using Connection.Client;
using Messaging.Event;
using Messaging.Request;
using Messaging.Response;

namespace Messaging.Client
{
    /// <summary> Handles all client-server communication. </summary>
    public interface ISyncClient
    {
        /// <summary>Id of this client. Only to be used for messaging purposes!</summary>
        Guid ID { get; }

        ///<summary>Use this property instead of ID in local situations. ie: if the client and server are on the same machine</summary>
        Guid Unique { get; }

        /// <summary>
        /// Accounts and tokens signed in over this connection.
        /// </summary>
        AuthContext AuthContext { get; }

        /// <summary>Information about this connection.</summary>
        ConnectionInfo ConnectionInfo { get; set; }

        /// <summary>Hostname of the connection.</summary>
        string HostName { get; }

        /// <summary>
        /// Set from the ConnectionInfo passed to Connect.
        /// </summary>
        int Port { get; }

        /// <summary>Status of this connection.</summary>
        ConnectionStatus Status { get; }

        /// <summary>Client IP.</summary>
        IPAddress ClientIP { get; }

        /// <summary>Amount of on-going request messages.</summary>
        int CurrentRequestCount { get; }

        /// <summary>Called when the Sync Connection is ready for use.</summary>
        event ConnectionHandler Connected;

        // ReSharper disable once EventNeverInvoked.Global
        event ConnectionHandler ClientInfoChanged;

        /// <summary>Called when the Sync Connection is closed.</summary>
        event ConnectionHandler Disconnected;

        /// <summary>
        /// Raised for incoming messages that are neither pings nor responses, on a background task.
        /// </summary>
        event MessageReceived MessageReceived;

        /// <summary>
        /// Can be called more than once; later calls only log and set status.
        /// </summary>
        void Close();

        /// <summary>Starts a connection to the Sync Server.</summary>
        /// <param name="connectionInfo">Information about the server to connect to.</param>
        void Connect(ConnectionInfo connectionInfo);

        /// <summary>Raises an event with the desired objects.</summary>
        /// <param name="pEvent">Event to raise.</param>
        void RaiseEvent(EventMessage pEvent);

        /// <summary>Sends a request to the remote client, and waits for the response message that is returned.</summary>
        /// <returns>The resulting response message.</returns>
        Task<T> Request<T>(RequestMessage pMessage, CancellationToken pCancellationToken = default) where T : IResponseMessage;

        /// <summary>
        /// Sends a message to the remote client.
        /// The returned response message will not be returned nor dealt with. Only used internally.
        /// </summary>
        void Send(IMessage pMessage);
    }
}
