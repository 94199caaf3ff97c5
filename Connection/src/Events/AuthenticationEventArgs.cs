/*
 * Event data raised once per authenticated account, carrying the pool key, that account and the
 * connection it was authenticated on.
 */
using Messaging.Client;
using System;

namespace Connection.Events
{
    public class AuthenticationEventArgs : EventArgs
    {
        public string Key { get; private set; }
        public Auth.AuthInfo AuthInfo { get; private set; }
        public ISyncClient Connection { get; private set; }

        public AuthenticationEventArgs(string key, Auth.AuthInfo authInfo, ISyncClient connection)
        {
            this.Key = key;
            this.AuthInfo = authInfo;
            this.Connection = connection;
        }
    }
}
