/*
 * States a connection reports through GetStatus; values start at 1, so default(ConnectionStatus)
 * matches none of them.
 */
namespace SSLTcpLib
{
    public enum ConnectionStatus
    {
        Connected = 1,
        Connecting = 2,
        Disconnected = 3
    }
}
