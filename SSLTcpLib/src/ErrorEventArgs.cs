/*
 * Error payload that pairs the caught exception with a text message, read-only after construction,
 * and implements IErrorEventArgs so ConnectionError handlers receive it.
 */
using System;

namespace SSLTcpLib
{
    public class ErrorEventArgs : EventArgs, IErrorEventArgs
    {
        public ErrorEventArgs(Exception pException, string pMessage)
        {
            Exception = pException;
            Message = pMessage;
        }

        public Exception Exception { get; private set; }
        public string Message { get; private set; }
    }
}
