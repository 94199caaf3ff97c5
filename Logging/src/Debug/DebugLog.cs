/*
 * Provides an ILog whose thirty level methods all have empty bodies, so every Debug, Info, Warn,
 * Error, Fatal and Trace call is accepted and discarded. Only the name given at construction is
 * kept. Disposal follows the standard pattern: Dispose() and the finalizer both route into
 * Dispose(bool), and a flag makes its body run at most once.
 */
using System;

namespace Logging.Debug
{
    public class DebugLog : ILog
    {
        public string Name { get; private set; }

        /// <summary>
        /// Set on the first Dispose(bool) call; once true, later calls return at once.
        /// </summary>
        public bool dispose;

        /// <summary>
        /// Runs only if Dispose() was not called, since Dispose() suppresses finalization; passes
        /// false to mark a call from the finalizer.
        /// </summary>
        ~DebugLog()
        {
            Dispose(false);
        }

        /// <summary>
        /// logName is stored as Name unchanged; LogManager.GetClassLogger adds its "Class-" prefix
        /// before the name reaches here.
        /// </summary>
        public DebugLog(string logName)
        {
            Name = logName;
        }

        public void Debug(string message)
        {
        }

        public void Debug(string message, Exception exception)
        {
        }

        public void Debug(object message)
        {
        }

        public void Debug(object message, Exception exception)
        {
        }

        public void Debug(Exception exception)
        {
        }

       

        public void Error(string message)
        {
        }

        public void Error(string message, Exception exception)
        {
        }

        public void Error(object message)
        {
        }

        public void Error(object message, Exception exception)
        {
        }

        public void Error(Exception exception)
        {
        }

        public void Fatal(string message)
        {
        }

        public void Fatal(string message, Exception exception)
        {
        }

        public void Fatal(object message)
        {
        }

        public void Fatal(object message, Exception exception)
        {
        }

        public void Fatal(Exception exception)
        {
        }

        public void Info(string message)
        {
        }

        public void Info(string message, Exception exception)
        {
        }

        public void Info(object message)
        {
        }

        public void Info(object message, Exception exception)
        {
        }

        public void Info(Exception exception)
        {
        }

      

        public void Trace(string message)
        {
        }

        public void Trace(string message, Exception exception)
        {
        }

        public void Trace(object message)
        {
        }

        public void Trace(object message, Exception exception)
        {
        }

        public void Trace(Exception exception)
        {
        }

       

        public void Warn(string message)
        {
        }

        public void Warn(string message, Exception exception)
        {
        }

        public void Warn(object message)
        {
        }

        public void Warn(object message, Exception exception)
        {
        }

        public void Warn(Exception exception)
        {
        }


        public void Dispose()
        {
            Dispose(true);
            // Stops the garbage collector from running the finalizer, which would only repeat the
            // already guarded Dispose(bool) call.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose, from either Dispose() or the finalizer, leaves at this check.
            if(dispose)
                return;
            dispose = true;
        }
    }


}
