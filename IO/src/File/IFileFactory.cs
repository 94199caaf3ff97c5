/*
 * Supplies the IFile instance that the static File class forwards calls to.
 */
namespace IO.File
{
    public interface IFileFactory
    {
        IFile File { get; }
    }
}
