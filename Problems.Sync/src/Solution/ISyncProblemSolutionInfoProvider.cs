/*
 * Supplies workspace, location, account, client and storage details plus ignore rules that
 * solutions can use.
 */
using Ignores;
using IO.Path;

namespace Problems.Sync.Solution
{
	public interface ISyncProblemSolutionInfoProvider
	{
		string WorkspaceName { get; }

		string LocationID { get; }

		string AccountToken { get; }

		string ClientVersion { get; }

		string StorageAPIUrl { get; }

		IIgnores Ignores { get; }
	}
}
