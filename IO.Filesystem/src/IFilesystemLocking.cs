using IO.Path;

namespace IO.Filesystem
{
    /// <summary>
    /// Locks and unlocks single paths on the filesystem.
    /// </summary>
    public interface IFilesystemLocking
    {
        /// <summary>
        /// Lockt den angegebenen Pfad
        /// </summary>
        /// <param name="path">Pfad, der geloggt werden soll</param>
        void LockPath(IPath path);
        /// <summary>
        /// Unlockt den angegebenen Pfad
        /// </summary>
        /// <param name="path">Pfad, der unlockt werden soll</param>
        void UnlockPath(IPath path);
    }
}
