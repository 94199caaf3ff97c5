/*
 * Exception that carries a Status; the wrapping constructor marks it Status.Exception, and Sender
 * turns a caught one into a failure response.
 */
using System;

namespace ClientAPI
{
    public class ApiException : Exception
    {
        public ApiException(Status pStatus, string pMessage) : base(pMessage)
        {
            Status = pStatus;
        }
        public ApiException(string message, Exception inner) : base(message, inner)
        {
            Status = Status.Exception;
        }

        public Status Status { get; }
    }
}
