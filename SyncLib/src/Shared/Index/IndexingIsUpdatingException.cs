/*
 * Same constructors as IndexingException, but it derives straight from Exception, so catching
 * IndexingException does not catch it.
 */
using System;

namespace SyncLib.Shared.Index
{
    public class IndexingIsUpdatingException : Exception
    {
        public IndexingIsUpdatingException(string message)
            : base(message)
        {
        }

        public IndexingIsUpdatingException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
