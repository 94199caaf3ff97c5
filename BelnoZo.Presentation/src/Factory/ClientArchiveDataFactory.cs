/*
 * Supplies archive data keyed on the single _nmsa value fixed at construction. GetAccounts asks
 * the account factory singleton for the logged-on account strings under that workspace name, and
 * GetLog returns the logger for that name's sync log target.
 */
using System.Collections.Generic;
using Logging;
using Logging.Targets;
using BelnoZo.Business;
using Sync.Utilities;

namespace BelnoZo.Presentation.Factory
{
    public class ClientArchiveDataFactory : IArchiveDataFactory
    {
        private readonly string _nmsa = "";

        public ClientArchiveDataFactory(string nmsa)
        {
            _nmsa = nmsa;
        }

        public List<string> GetAccounts()
        {
            return AccountFactory.getInstance().getAllLoggedOnAccountStringsByWorkspaceName(_nmsa);
        }

        public ILog GetLog()
        {
            return LogManager.GetNamedLogger(LogTargets.SyncLog(_nmsa));
        }
    }
}
