/*
 * An ArchiveException subtype that adds no state, only forwarding a message and optional inner
 * exception.
 */
using System;

namespace Sync.Archive
{
    public class ArchiveWrongNodeTypeException : ArchiveException
    {
        public ArchiveWrongNodeTypeException(string message) : base(message)
        {
        }

        /// <summary>
        /// Passes the causing exception to the base constructor so it stays attached.
        /// </summary>
        public ArchiveWrongNodeTypeException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
