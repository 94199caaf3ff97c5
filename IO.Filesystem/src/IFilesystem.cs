namespace IO.Filesystem
{
    /// <summary>
    /// The whole platform filesystem (MacFilesystem implements it; Filesystem.Init takes it): info,
    /// locking, access rights and disk changes.
    /// </summary>
    public interface IFilesystem : IFilesystemInfo, IFilesystemLocking, IFilesystemAccessibility, IFileSystemModification
    {
    }
}
