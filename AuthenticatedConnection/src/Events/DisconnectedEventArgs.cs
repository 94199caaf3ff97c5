/*
 * Pairs a pool key with the connection that dropped, for Disconnected events; both values are
 * fixed at construction.
 */
using Messaging.Client;

namespace AuthenticatedConnection.Events
{
    public class DisconnectedEventArgs
    {
        public string Key { get; private set; }
        public ISyncClient Connection { get; private set; }

        public DisconnectedEventArgs(string key, ISyncClient connection)
        {
            this.Key = key;
            this.Connection = connection;
        }
    }
}
