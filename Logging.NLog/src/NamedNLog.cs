/*
 * Extends NLog with a LogName supplied by the caller, which may differ from the wrapped logger's
 * Name, and chains Dispose through its own once-only flag.
 */
namespace Logging.NLog
{
    public class NamedNLog : NLog, INamedLog
    {
        #region constructors

        public NamedNLog(string name, global::NLog.Logger log) : base(log)
        {
            LogName = name;
        }

        #endregion constructors

        #region private vars

        bool disposed = false;

        public string LogName { get; private set; }

        #endregion private vars

        #region Dispose prevention
        ~NamedNLog()

        {
            Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            base.Dispose(disposing);
        }
        #endregion Dispose prevention
    }
}
