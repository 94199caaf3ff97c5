using System;

namespace BelnoZo.Exceptions
{
    /// <summary>
    /// WorkpaceException - Exception thrown when there's a problem with processing a workpace.
    /// </summary>
    public class WorkpaceException : Exception
    {
        /// <summary>
        /// Base type for workspace processing failures, so callers can catch both this and
        /// ActivateWorkpaceException with one handler.
        /// </summary>
        public WorkpaceException(string message) : base(message)
        {
        }

        public WorkpaceException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }
}
