/*
 * Plain exception subclass that forwards a message, and optionally an inner exception as its
 * cause, to the base Exception.
 */
using System;

namespace SyncLib.Shared.Index
{
    public class IndexingException : Exception
    {
        public IndexingException(string message)
            : base(message)
        {
        }

        public IndexingException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
