/*
 * Cached local replicas, found by path, by workspace or by path among mounted ones, with single
 * updates.
 */
using Utilities;

namespace BelnoZo.Business
{
    public interface ILocalReplicaFactory : ICachedFactory<LocalReplica>
    {
        LocalReplica getByCurrentPath(string sPath);

        LocalReplica getByWorkspace(Workspace objWS);

        LocalReplica getMountedByCurrentPath(string sPath);

        void UpdateSingle(LocalReplica localReplica);
    }
}
