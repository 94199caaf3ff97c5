/*
 * Supplies archive data scoped to one workspace name: the accounts logged on under that name,
 * taken from the account factory singleton, and the named sync log for that name.
 */
using System.Collections.Generic;
using Logging;
using BelnoZo.Business;
using Logging.Targets;
using Sync.Utilities;

namespace BelnoZo.Factory
{
    public class ClientArchiveDataFactory : IArchiveDataFactory
    {
        private string _nmsa = "";
        public ClientArchiveDataFactory(string nmsa)
        {
            _nmsa = nmsa;
        }

        public List<string> GetAccounts()
        {
            return (AccountFactory.getInstance().getAllLoggedOnAccountStringsByWorkspaceName(_nmsa));
        }

        public ILog GetLog()
        {
            return LogManager.GetNamedLogger(LogTargets.SyncLog(_nmsa));
        }
    }
}
