/*
 * Authenticates each account from an IAuthInfoProvider over an already open ISyncClient, retrying
 * each account a fixed number of times. Authenticate runs the loop and sorts accounts into
 * succeeded and failed lists. AuthenticateAccount makes one attempt: it sends an Auth request,
 * waits for the ACK within the provider's timeout and records user and token in the connection's
 * AuthContext. Failures inside an attempt become false, but a connection that is not Connected
 * before an attempt ends the call with ConnectionDisconnectedException.
 */
using AuthenticatedConnection.Providers;
using Connection;
using Logging;
using Messaging;
using Messaging.Client;
using Messaging.Request;
using Messaging.Response;
using Sync.Messaging.Messages.Request;
using System;
using System.Collections.Generic;

namespace AuthenticatedConnection.Auth
{
    public struct AuthInfo
    {
        public string UserName;
        public string Token;
    }

    public class Authorizer : IAuthorizer
    {
        /// <summary>
        /// Attempts per account; an account whose attempts all fail is tried 5 times.
        /// </summary>
        private static readonly int MAX_RETIRES = 5;

        private static readonly ILog log = LogManager.GetClassLogger(typeof(Authorizer));
        public Authorizer()
        {
        }

        public bool Authenticate(IAuthInfoProvider authInfoProvider, ISyncClient connection, out List<AuthInfo> authenticatedAuths, out List<AuthInfo> failedAuths)
        {
            var authInfos = authInfoProvider.GetAuthInfo();
            authenticatedAuths = new List<AuthInfo>();
            // failedAuths starts as a copy of every account and only shrinks on success, so
            // whatever remains after the loop failed; an empty provider list returns false with
            // both lists empty.
            failedAuths = new List<AuthInfo>(authInfos);
            if (authInfos.Count == 0)
            {
                return false;
            }

            foreach (var authInfo in authInfos)
            {
                // Attempt with retries
                bool iterationSuccessfull = false;
                for (int i = 0; i < MAX_RETIRES && iterationSuccessfull == false; i++)
                {
                    if (connection.Status != ConnectionStatus.Connected)
                    {
                        // Checked before every attempt, so a dropped connection stops all
                        // remaining accounts, not just the current one.
                        throw new ConnectionDisconnectedException();
                    }
                    if (this.AuthenticateAccount(authInfoProvider,connection, authInfo))
                    {
                        authenticatedAuths.Add(authInfo);
                        // Remove uses the struct's field-wise equality, dropping the first entry
                        // with the same UserName and Token.
                        failedAuths.Remove(authInfo);
                        iterationSuccessfull = true;
                    }
                }
            }

            return authenticatedAuths.Count > 0;
        }

        private bool AuthenticateAccount(IAuthInfoProvider authInfoProvider,ISyncClient connection, AuthInfo authInfo)
        {
            try
            {
                log.Info("Authenticating user: " + authInfo.UserName);
                // Thrown inside the try, so a blank token counts as a failed attempt and is tried
                // again like any other failure.
                if (string.IsNullOrWhiteSpace(authInfo.Token))
                {
                    throw new Exception("Account Logon token was not set yet");
                }

                var authReq = new Sync.Messaging.Messages.Request.Auth(authInfo.Token);

    			// Wait returns false on timeout without throwing, so a timed-out request is
    			// turned into an exception here. A fault rethrows as AggregateException and is caught
    			// below.
    			if (!connection.Request<ACK>(authReq).Wait(authInfoProvider.WebRequestTimeOut))
    			{
    				throw new TimeoutException("Auth request timed out");
    			}
                connection.AuthContext.Add(authInfo.UserName, authInfo.Token);
                log.Info("Authentication was successful for: " + authInfo.UserName);
    			return true;
    		}
    		catch (Exception ex)
    		{
                log.Error("Persistent connection authentication failed for user: " +authInfo.UserName + " \n --> " + ex.Message);
                log.Info("SyncClient Authentication failed! Retrying auth for user " + authInfo.UserName);
    			return false;
    		}
        }
    }
}
