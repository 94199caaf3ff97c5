/*
 * Delegate signature for handlers that receive a batch of file system changes.
 */
namespace Utilities.Interfaces
{
    public delegate void FilesChangedEventHandler(object sender, FilesChangedEventArgs e);
}
