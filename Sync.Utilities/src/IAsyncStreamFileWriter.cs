namespace Sync.Utilities
{
    /// <summary>
    /// This class will write to the filesystem as well as a stream provided by the user.
    /// Neighter of these will mark the operation as completed until the write operation 
    /// itself has completed.
    /// </summary>
    public interface IAsyncStreamFileWriter : IAsyncFileWriter
    {
        /// <summary>
        /// Makes the file transfer start if not already started.
        /// </summary>
        /// <param name="offset">The byte offset at which to start the file transfer.</param>
        void Write(long offset = 0);
    }
}
