/*
 * Marks a file node backed by a file-system file info object.
 */
namespace Sync.Node
{
    public interface ILocalFileNode : IO.IFileNode
    {
        System.IO.Abstractions.IFileInfo Info {
            get;
            set;
        }
    }
}
