/*
 * Builds an ILocalReplica from a workspace name, a location id passed as a string and a list of
 * account names.
 */
using IO.Path;
using SyncLib.Configuration;
using SyncLib.Filter;
using SyncLib.Indexing.DB;
using SyncLib.Virusscan;
using System.Collections.Generic;
using IO;

namespace SyncLib.Replica
{
    public interface ILocalReplicaFactory
    {
        ILocalReplica GetReplica(string pWorkspaceName, string pLocationId, List<string> pAccountNames);
    }
}
