/*
 * File change event signature whose arguments carry replica events of type T.
 */
using Sync.Replica;

namespace BelnoZo.Business.ReplicaWatcher
{
    public delegate void FilesChangedEventHandler<T>(object sender, FilesChangedEventArgs<T> e) where T : IReplicaEvent;
}
