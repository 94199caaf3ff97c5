/*
 * Read-only view of an error: the exception and its message.
 */
using System;

namespace SSLTcpLib
{
    public interface IErrorEventArgs
    {
        Exception Exception { get; }
        string Message { get; }
    }
}
