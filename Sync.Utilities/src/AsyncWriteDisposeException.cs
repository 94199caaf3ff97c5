/*
 * Wraps the exception thrown while closing a writer's file during Dispose.
 */
using System;

namespace Sync.Utilities
{
    public class AsyncWriteDisposeException : Exception
    {
        public AsyncWriteDisposeException(Exception inner) : base("Disposing AsyncFileWriter Failed", inner) { }
    }
}
