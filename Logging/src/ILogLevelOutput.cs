/*
 * Declares the output contract shared by every logger: six levels (Debug, Error, Fatal, Info,
 * Warn, Trace), each with the same five overloads taking a string, an object or an exception
 * alone, or a string or object message plus an exception.
 */
using System;

namespace Logging
{
    public interface ILogLevelOutput
    {

        /// <summary>
        /// A bare null argument fits the string, object and Exception overloads; string and
        /// Exception are unrelated types, so the compiler reports an ambiguous call unless the
        /// argument is cast.
        /// </summary>
        void Debug(string message);
        void Debug(string message, Exception exception);
        void Debug(object message);
        void Debug(object message, Exception exception);
        void Debug(Exception exception);

        void Error(string message);
        void Error(string message, Exception exception);
        void Error(object message);
        void Error(object message, Exception exception);
        void Error(Exception exception);

        void Fatal(string message);
        void Fatal(string message, Exception exception);
        void Fatal(object message);
        void Fatal(object message, Exception exception);
        void Fatal(Exception exception);

        void Info(string message);
        void Info(string message, Exception exception);
        void Info(object message);
        void Info(object message, Exception exception);
        void Info(Exception exception);

        void Warn(string message);
        void Warn(string message, Exception exception);
        void Warn(object message);
        void Warn(object message, Exception exception);
        void Warn(Exception exception);

        void Trace(string message);
        void Trace(string message, Exception exception);
        void Trace(object message);
        void Trace(object message, Exception exception);
        void Trace(Exception exception);
    }
}
