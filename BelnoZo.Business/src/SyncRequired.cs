/*
 * Signature telling that a workspace and its local replica need syncing.
 */
using Client.Workspace;
using SyncLib.Client.Replica;

namespace BelnoZo.Business
{
    public delegate void SyncRequired(Workspace pWorkspace, IClientLocalReplica pLocalReplica);
}
