/*
 * Request exception that also records the timeout in seconds. Each constructor passes the message,
 * inner exception and Guid to the matching base overload, then sets TimeoutInSeconds, so every
 * constructor overwrites the initial value of -1.
 */
using System;
namespace Sync.Messaging
{
    public class RequestMessageTimeoutException : RequestMessageException
    {
        public RequestMessageTimeoutException(double timeoutInSeconds, string message)
             : base(message)
        {
            TimeoutInSeconds = timeoutInSeconds;
        }

        public RequestMessageTimeoutException(double timeoutInSeconds, string message, Exception inner)
            : base(message, inner)
        {
            TimeoutInSeconds = timeoutInSeconds;
        }

        /// <summary>
        /// Passes the Guid through the base constructor, so ID is set as well as the timeout.
        /// </summary>
        public RequestMessageTimeoutException(double timeoutInSeconds, string message, Guid iD)
            : base(message, iD)
        {
            TimeoutInSeconds = timeoutInSeconds;
        }

        public RequestMessageTimeoutException(double timeoutInSeconds, string message, Exception inner, Guid iD)
            : base(message, inner, iD)
        {
            TimeoutInSeconds = timeoutInSeconds;
        }

        public double TimeoutInSeconds { get; set; } = -1;
    }
}
