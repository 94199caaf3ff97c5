/*
 * Signature for failed account authentication, given the account and sync client.
 */
using Messaging.Client;

namespace BelnoZo.Business
{
    public delegate void AccountAuthenticationFailed(Account pAccount, ISyncClient pSyncClient);
}
