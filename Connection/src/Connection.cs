// Connection core: the newer API of 085 SSLTcpLib under namespace Connection, written from its users
// 038, 083, 025, 023, 061, 065 and 007 (085 is the template; it stays its own older assembly).
using System;
using System.Net;
using Connection.Bandwidth;
using Connection.Client;
using Connection.Server;

namespace Connection
{
    public static class ConnectionFactory
    {
        /// <summary>Set by SetConnection; until then every Get method throws NullReferenceException.</summary>
        private static IConnectionProvider Provider;

        public static void SetConnection<T>() where T : IConnectionProvider, new()
        {
            Provider = new T();
        }

        public static IServerConnection GetServer() => Provider.GetServer();

        public static IClientConnection GetClient() => Provider.GetClient();

        public static IBandwidthManager GetBandwidthManager() => Provider.GetBandWidthManager();
    }

    public interface IConnectionProvider
    {
        IClientConnection GetClient();

        IServerConnection GetServer();

        IBandwidthManager GetBandWidthManager();
    }

    /// <summary>Open/Connected, Opening/Connecting and Closed/Disconnected are one state under two names.</summary>
    public enum ConnectionStatus
    {
        Open = 1,
        Connected = Open,
        Opening = 2,
        Connecting = Opening,
        Closed = 3,
        Disconnected = Closed,
        Broken = 4
    }

    public delegate void ConnectionError(IClientConnection pClient, IErrorEventArgs e);

    public delegate void ConnectionHandler(IClientConnection pClient);

    public delegate void DataTransfer(IClientConnection pClient, byte[] pData);

    public delegate void DisconnectedEventHandler(IClientConnection pClient, string pReason);

    public interface IErrorEventArgs
    {
        Exception Exception { get; }
        string Message { get; }
    }

    public class ErrorEventArgs : EventArgs, IErrorEventArgs
    {
        public ErrorEventArgs(Exception pException, string pMessage)
        {
            Exception = pException;
            Message = pMessage;
        }

        public Exception Exception { get; private set; }
        public string Message { get; private set; }
    }

    /// <summary>One connection carrying whole messages (one byte array each) in both directions.</summary>
    public interface IClientConnection
    {
        Guid ID { get; }
        IPAddress IP { get; }

        event ConnectionHandler Connected;
        event DisconnectedEventHandler Disconnected;
        event DataTransfer DataReceived;
        event ConnectionError Error;

        ConnectionStatus GetStatus();

        void Close();

        /// <summary>Starts connecting; Connected is raised once the connection is open.</summary>
        void Connect(ConnectionInfo connectionInfo);

        void Send(byte[] pData);
    }
}

namespace Connection.Bandwidth
{
    public interface IBandwidthManager
    {
        void SetBandwidthLimit(long pDownloadBytesPerSecond, long pUploadBytesPerSecond, int pTrafficTurnoverInMinutes);

        (long pDownloadBytesPerSecond, long pUploadBytesPerSecond, int pTrafficTurnoverInSeconds) GetBandwidthUsage();
    }
}

namespace Connection.Server
{
    /// <summary>Accepts connections; each arrives open through ClientConnected.</summary>
    public interface IServerConnection
    {
        void Stop();
        void Start(IPAddress any, int pPort, int pKeepAliveSeconds);
        event ConnectionHandler ClientConnected;
        event EventHandler started;
        event EventHandler StateChanged;
    }
}
