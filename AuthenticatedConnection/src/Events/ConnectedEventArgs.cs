/*
 * Pairs a pool key with its connection for Conected events; both values are fixed at construction.
 */
using Messaging.Client;

namespace AuthenticatedConnection.Events
{
    public class ConnectedEventArgs
    {
        public string Key { get; private set; }
        public ISyncClient Connection { get; private set; }

        public ConnectedEventArgs(string key, ISyncClient connection)
        {
            this.Key = key;
            this.Connection = connection;
        }
    }
}
