/*
 * Adds an on/off state to a named log; subclasses supply DoActivate and DoDeActivate to attach and
 * detach whatever the log writes to. Activate and DeActivate do nothing when the state already
 * matches. IsActive changes only after the subclass step returns, so an exception leaves the state
 * unchanged and reaches the caller.
 */
using System;

namespace Logging.NLog
{
    public abstract class NamedDedicatedNLog : NamedNLog, INamedDedicatedLog
    {
        #region constructors

        /// <summary>
        /// Leaves the log inactive. A call with just a name and a logger binds here rather than to
        /// the next constructor, because C# prefers the overload that needs no default argument.
        /// </summary>
        public NamedDedicatedNLog(string name, global::NLog.Logger log) : base(name, log)
        {
        }
        /// <summary>
        /// Activation runs inside base construction, before a subclass constructor body has set any
        /// fields its DoActivate reads.
        /// </summary>
        public NamedDedicatedNLog(string name, global::NLog.Logger log, bool activate=true) : base(name,log)
        {
            if(activate)
            {
                this.Activate();
            }
        }

        #endregion constructors

        #region private vars

        private bool disposed = false;
        public bool IsActive = false;

        bool IDedicatedLog.IsActive => IsActive;

        #endregion private vars

        #region abstract methodes

        public abstract IDedicatedLog DoActivate();
        public abstract IDedicatedLog DoDeActivate();

        #endregion abstract methodes

        #region public methodes

        public IDedicatedLog Activate()
        {

            try
            {
                if (IsActive == true)
                {
                    return this;
                }
                DoActivate();
                IsActive = true;
            }
            catch (Exception ex)
            {
                throw;
            }
            return this;
        }

        public IDedicatedLog DeActivate()
        {
            try
            {
                if (IsActive == false)
                {
                    return this;
                }
                DoDeActivate();
                IsActive = false;
            }
            catch (Exception ex)
            {
                throw;
            }
            return this;
        }

        #endregion public methodes

        #region Dispose prevention

        ~NamedDedicatedNLog()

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
