/*
 * Holds the settings a remote solution needs to call the storage API. Workspace name, location ID,
 * client version and URL are captured once at construction, while the account token is looked up
 * from the accounts on each read. The ignores are passed through unchanged for consumers.
 */
using Client.Accounts;
using Ignores;
using Problems.Sync.Solution;
using System.Linq;

namespace Client.Problems.Sync.Solution
{
    public class SyncProblemSolutionInfoProvider : ISyncProblemSolutionInfoProvider
    {
        private readonly string workspaceName;
        private readonly string locationID;
        private readonly string clientVersion;
        private readonly string storageAPIUrl;
        private readonly IClientAccounts accounts;
        private readonly IIgnores ignores;
        public SyncProblemSolutionInfoProvider(
            string pWorkspaceName,
            string pLocationID,
            string pClientVersion,
            string pStorageAPIUrl,
            IClientAccounts pAccounts,
            IIgnores pIgnores)
        {
            workspaceName = pWorkspaceName;
            locationID = pLocationID;
            clientVersion = pClientVersion;
            storageAPIUrl = pStorageAPIUrl;
            accounts = pAccounts;
            ignores = pIgnores;
        }

        public string WorkspaceName => workspaceName;
        public string LocationID => locationID;
        public string ClientVersion => clientVersion;
        public string StorageAPIUrl => storageAPIUrl;
        /// <summary>
        /// Reads the first account that GetLoggedOnAccounts yields each time the property is read,
        /// so a change of logged-on accounts shows up on the next request.
        /// </summary>
        public string AccountToken => accounts.GetLoggedOnAccounts().FirstOrDefault().Token;
        public IIgnores Ignores => ignores;
    }
}
