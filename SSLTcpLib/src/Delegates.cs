/*
 * Signatures for the events raised by client connections and servers, each passing the affected
 * client as its first argument.
 */
using SSLTcpLib.Client;

namespace SSLTcpLib
{
    public delegate void ConnectionError(IClientConnection pClient, IErrorEventArgs e);

    public delegate void ConnectionHandler(IClientConnection pClient);

    public delegate void DataTransfer(IClientConnection pClient, byte[] pData);

    public delegate void DisconnectedEventHandler(IClientConnection pClient, string pReason);
}
