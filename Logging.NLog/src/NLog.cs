/*
 * Adapts an NLog Logger to ILog by forwarding each call to the matching level method of the
 * wrapped logger. Every level has the same five overloads: a string or an object, each with or
 * without an exception, and an exception alone, which is logged with an empty message. Dispose
 * only records that it ran and does not release the wrapped logger; the subclasses chain their own
 * Dispose onto this one.
 */
using System;

namespace Logging.NLog
{
    public class NLog : ILog
    {
        #region constructors

        /// <summary>
        /// Name is copied from the logger once; NamedNLog keeps a separate LogName that may differ
        /// from it.
        /// </summary>
        public NLog(global::NLog.Logger log)
        {
            Name = log.Name;
            this.log = log;
        }

        #endregion constructors

        #region private vars

        private readonly global::NLog.Logger log;
        /// <summary>
        /// Set by the first Dispose call; later calls, including those from finalizers, return
        /// early.
        /// </summary>
        private bool dispose = false;
        public string Name { get; private set; }

        #endregion private vars

        #region public memthods
        public void Debug(string message)
        {
            log.Debug(message);
        }

        public void Debug(string message, Exception exception)
        {
            log.Debug(exception, message);
        }

        /// <summary>
        /// The object itself is handed to NLog, which formats it when the event is written.
        /// </summary>
        public void Debug(object message)
        {
            log.Debug(message);
        }

        /// <summary>
        /// message.ToString() runs before logging, so a null message throws NullReferenceException
        /// here.
        /// </summary>
        public void Debug(object message, Exception exception)
        {
            log.Debug(exception, message.ToString());
        }

        public void Debug(Exception exception)
        {
            log.Debug(exception, "");
        }

        public void Error(string message)
        {
            log.Error(message);
        }

        public void Error(string message, Exception exception)
        {
            log.Error(exception, message);
        }

        public void Error(object message)
        {
            log.Error(message);
        }

        public void Error(object message, Exception exception)
        {
            log.Error(exception, message.ToString());
        }

        public void Error(Exception exception)
        {
            log.Error(exception, "");
        }

        public void Fatal(string message)
        {
            log.Fatal(message);
        }

        public void Fatal(string message, Exception exception)
        {
            log.Fatal(exception, message);
        }

        public void Fatal(object message)
        {
            log.Fatal(message);
        }

        public void Fatal(object message, Exception exception)
        {
            log.Fatal(exception, message.ToString());
        }

        public void Fatal(Exception exception)
        {
            log.Fatal(exception, "");
        }

        public void Info(string message)
        {
            log.Info(message);
        }

        public void Info(string message, Exception exception)
        {
            log.Info(exception, message);
        }

        public void Info(object message)
        {
            log.Info(message);
        }

        public void Info(object message, Exception exception)
        {
            log.Info(exception, message.ToString());
        }

        public void Info(Exception exception)
        {
            log.Info(exception, "");
        }

        public void Trace(string message)
        {
            log.Trace(message);
        }

        public void Trace(string message, Exception exception)
        {
            log.Trace(exception, message);
        }

        public void Trace(object message)
        {
            log.Trace(message);
        }

        public void Trace(object message, Exception exception)
        {
            log.Trace(exception, message.ToString());
        }

        public void Trace(Exception exception)
        {
            log.Trace(exception, "");
        }

        public void Warn(string message)
        {
            log.Warn(message);
        }

        public void Warn(string message, Exception exception)
        {
            log.Warn(exception, message);
        }

        public void Warn(object message)
        {
            log.Warn(message);
        }

        public void Warn(object message, Exception exception)
        {
            log.Warn(exception, message.ToString());
        }

        public void Warn(Exception exception)
        {
            log.Warn(exception, "");
        }

        #endregion public memthods

        #region Dispose prevention
        /// <summary>
        /// Each class in the hierarchy has a finalizer calling Dispose(false). The virtual call
        /// reaches the most derived override every time, and the disposed flags make the repeated
        /// calls return early.
        /// </summary>
        ~NLog()

        {
            Dispose(false);
        }

        /// <summary>
        /// SuppressFinalize keeps the finalizer chain from running Dispose(false) again after an
        /// explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each subclass override sets its own flag and calls this base version last.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (dispose)
            {
                return;
            }
            dispose = true;
        }
        #endregion Dispose prevention

    }
}
