/*
 * Carries one successfully authenticated account with the pool key and connection it used;
 * AuthConnectionManager raises one Authenticated event per account, and the values are set only in
 * the constructor.
 */
using AuthenticatedConnection.Auth;
using Messaging.Client;
using System;

namespace AuthenticatedConnection.Events
{
    public class  AuthenticationEventArgs : EventArgs
    {
        public string Key { get; private set; }
        public AuthInfo AuthInfo { get; private set; }
        public ISyncClient Connection { get; private set; }
        public AuthenticationEventArgs(string key, AuthInfo authInfo, ISyncClient connection)
        {
            this.Key = key;
            this.AuthInfo = authInfo;
            this.Connection = connection;
        }
    }
}
