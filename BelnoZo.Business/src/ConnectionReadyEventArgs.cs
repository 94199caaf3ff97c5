/*
 * Event data that carries the host name of a connection that has become ready, set once in the
 * constructor.
 */
using System;

namespace BelnoZo.Business
{
    public class ConnectionReadyEventArgs : EventArgs
    {
        public string ConnectionHostName { get; private set; }
        public ConnectionReadyEventArgs(string pHostName)
        {
            ConnectionHostName = pHostName;
        }
    }
}
