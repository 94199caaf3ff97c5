/*
 * Supplies the IDirectory instance that the static Directory class forwards calls to.
 */
namespace IO.Directory
{
    public interface IDirectoryFactory
    {
        IDirectory Directory { get; }
    }
}
