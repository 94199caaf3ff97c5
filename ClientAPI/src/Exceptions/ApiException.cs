/*
 * Exception that keeps the service Status alongside its message; the one-argument constructor
 * builds the message itself, for example "Api exception: TimedOut".
 */
using ClientAPI.Response;
using System;
using System.Diagnostics.CodeAnalysis;

namespace ClientAPI.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class ApiException : Exception
    {
        public ApiException(Status status) : base($"Api exception: {status}")
        {
            Status = status;
        }

        public ApiException(Status status, string message) : base(message)
        {
            Status = status;
        }

        public ApiException(Status status, string message, Exception exception) : base(message, exception)
        {
            Status = status;
        }

        /// <summary>
        /// Read-only, and set by every constructor.
        /// </summary>
        public Status Status { get; }
    }
}
