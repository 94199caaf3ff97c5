/*
 * Logs each account supplied by an IAuthInfoProvider onto an ISyncClient, retrying each account a
 * fixed number of times. Authenticate walks the accounts in order and calls AuthenticateAccount
 * for each attempt. AuthenticateAccount sends an Auth request, waits for the ACK and records the
 * account in the connection's AuthContext. Results come back as two lists that together hold every
 * supplied account.
 */
using Connection.Providers;
using Logging;
using System;
using System.Collections.Generic;
using SyncLib.Messaging.Messages.Request;
using Messaging.Response;
using Messaging.Client;
using SSLTcpLib;

namespace Connection.Auth
{
    public class Authorizer : IAuthorizer
    {
        /// <summary>
        /// Attempts per account; there is no pause between attempts.
        /// </summary>
        private static readonly int MAX_RETIRES = 5;
        private static readonly ILog log = LogManager.GetClassLogger(typeof(Authorizer));

        public bool Authenticate(IAuthInfoProvider authInfoProvider, ISyncClient connection, out List<AuthInfo> authenticatedAuths, out List<AuthInfo> failedAuths)
        {
            List<AuthInfo> authInfos = authInfoProvider.GetAuthInfo();
            authenticatedAuths = new List<AuthInfo>();
            // Starts as a copy of every account; each success moves one equal entry (struct
            // equality on both fields) to authenticatedAuths.
            failedAuths = new List<AuthInfo>(authInfos);
            if (authInfos.Count == 0)
            {
                return false;
            }

            foreach (var authInfo in authInfos)
            {
                for (int i = 0; i < MAX_RETIRES; i++)
                {
                    // Checked before every attempt; a dropped connection aborts the whole run with
                    // ConnectionDisconnectedException, leaving the out lists as filled so far.
                    if (connection.Status != ConnectionStatus.CONNECTED)
                    {
                        throw new ConnectionDisconnectedException();
                    }

                    if (AuthenticateAccount(authInfoProvider, connection, authInfo))
                    {
                        authenticatedAuths.Add(authInfo);
                        failedAuths.Remove(authInfo);
                        break;
                    }
                }
            }

            // True when at least one account succeeded, e.g. three accounts with one success
            // returns true with two left in failedAuths.
            return authenticatedAuths.Count > 0;
        }

        private bool AuthenticateAccount(IAuthInfoProvider authInfoProvider, ISyncClient connection, AuthInfo authInfo)
        {
            try
            {
                log.Info("Authenticating user: " + authInfo.UserName);
                // A blank token fails at once, so such an account uses up all five attempts
                // without sending any request.
                if (string.IsNullOrWhiteSpace(authInfo.Token))
                {
                    throw new Exception("Account Logon token was not set yet");
                }

                // A timed-out request is turned into an exception, so it counts as a failed attempt.
                if (!connection.Request<ACK>(new SyncLib.Messaging.Messages.Request.Auth(
                authInfo.UserName,
                authInfo.Token
                )).Wait(authInfoProvider.WebRequestTimeOut))
                {
                    throw new TimeoutException("Auth request timed out");
                }

                connection.AuthContext.Add(authInfo.UserName, authInfo.Token);
                log.Info("Authentication was successful for: " + authInfo.UserName);
                return true;
            }
            catch (Exception ex)
            {
                log.Error("Persistent connection authentication failed for user: " + authInfo.UserName + " \n --> " + ex.Message);
                log.Info("SyncClient Authentication failed! Retrying auth for user " + authInfo.UserName);
                return false;
            }
        }
    }
}
