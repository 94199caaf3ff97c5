/*
 * Exception for logging errors; two of its constructors prefix the message with a log name.
 */
using System;

namespace Logging {
    public class LogException : Exception {
        public LogException(string message) : base(message) { }
        public LogException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Builds "logName - message", e.g. "app - disk full".
        /// </summary>
        public LogException(string message, string logName) : base(logName + " - " + message) { }
        public LogException(string message, string logName, Exception inner) : base(logName + " - " + message, inner) { }
    }
}
