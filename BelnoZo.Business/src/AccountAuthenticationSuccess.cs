/*
 * Signature for successful account authentication, given the account and sync client.
 */
using Messaging.Client;

namespace BelnoZo.Business
{
    public delegate void AccountAuthenticationSuccess(Account pAccount, ISyncClient pSyncClient);
}
