/*
 * Exception carrying the affected path alongside the message; both constructors overwrite Path, so
 * even a null path replaces the Unknown default.
 */
using System;

namespace SyncLib.Client.Syncing
{
    public class FileSystemException : Exception
    {
        public const string UNKNOWN_PATH = "Unknown";
        public string Path { get; protected set; } = UNKNOWN_PATH;

        public FileSystemException(string message, string path) : base(message)
        {
            this.Path = path;
        }

        public FileSystemException(string message, Exception inner, string path)
            : base(message, inner)
        {
            this.Path = path;
        }
    }
}
