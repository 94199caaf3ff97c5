/*
 * Non-generic event signature for file changes, with FilesChangedEventArgs.
 */
namespace BelnoZo.Business.ReplicaWatcher
{
    public delegate void FilesChangedEventHandler(object sender, FilesChangedEventArgs e);
}
