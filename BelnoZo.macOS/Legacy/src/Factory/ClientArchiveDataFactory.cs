/*
 * Serves one workspace, named by the string given at construction: it returns that workspace's
 * logged-on account strings and a sync logger named for it.
 */
using System.Collections.Generic;
using SyncLib.Utilities;
using BelnoZo.Business;
using Logging;
using Logging.Targets;

namespace BelnoZo.Factory
{
	public class ClientArchiveDataFactory : IArchiveDataFactory
	{
		private string _nmsa = "";

		public ClientArchiveDataFactory(string nmsa)
		{
			this._nmsa = nmsa;
		}

		public List<string> GetAccounts()
		{
			return AccountFactory.getInstance().getAllLoggedOnAccountStringsByWorkspaceName(this._nmsa);
		}

		public ILog GetLog()
		{
			return LogManager.GetNamedLogger(LogTargets.SyncLog(this._nmsa));
		}
	}
}
