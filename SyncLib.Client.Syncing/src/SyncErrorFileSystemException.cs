/*
 * File system exception that additionally carries a SyncError; both constructors pass message,
 * path and optional inner exception to the base and then store the error.
 */
using Problems.Sync;
using System;
namespace SyncLib.Client.Syncing
{

    public class SyncErrorFileSystemException : FileSystemException
    {
        public SyncError Error { get; private set; }
        public SyncErrorFileSystemException(string message, string path, SyncError error) : base(message, path)
        {
            this.Error = error;
        }

        public SyncErrorFileSystemException(string message, Exception inner, string path, SyncError error) : base(message, inner, path)
        {
            this.Error = error;
        }

    }
}
