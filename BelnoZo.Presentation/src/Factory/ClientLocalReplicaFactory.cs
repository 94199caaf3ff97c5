/*
 * Hands the replica library a local replica found by workspace name only; the location id and
 * account list go unused.
 */
using System.Collections.Generic;
using SyncLib.Replica;
using BelnoZo.Business;

namespace BelnoZo.Presentation.Factory
{
	class ClientLocalReplicaFactory : SyncLib.Replica.ILocalReplicaFactory
	{
	    public ILocalReplica GetReplica(string pWorkspaceName, string pLocationId, List<string> pAccountNames)
		{
            return ReplicaManager.Get(pWorkspaceName);
		}
	}
}
