namespace Utilities.Interfaces
{
    /// <summary>
    /// Lock and Unlock work as a pair; Unlock takes no path, so one instance tracks a single lock
    /// at a time.
    /// </summary>
    public interface ILockedPath
    {

        /// <summary>
        /// Write exclusive file to generated temp directory. File will automatically get deleted on unlock.
        /// </summary>
        /// <param name="pFullPath"></param>
        /// <param name="pIsFile"></param>
        void Lock(string pFullPath, bool pIsFile);


        /// <summary>
        /// Release the locked file and throw it away.
        /// </summary>
        void Unlock();
    }
}
