/*
 * Kinds of storage backend: a regular filesystem or object storage.
 */
namespace IO
{
    public enum StorageType
    {
        Filesystem,
        ObjectStorage
    }
}
