/*
 * Prepares the global NLog configuration and supplies the delegates and the named-log factory used
 * by the logging front end. Without an argument the factory is a CachedNamedNLogfactory; a
 * subclass may pass another.
 */
using System;

namespace Logging.NLog
{
    public class NLogLogManagerInitializer : ILogManagerInitializer
    {
        #region constructors

        public NLogLogManagerInitializer()
        {
            factory = new CachedNamedNLogfactory();
        }

        protected NLogLogManagerInitializer(INamedLogFactory factory)
        {
            this.factory = factory;
        }

        #endregion constructors

        #region private fields

        private readonly INamedLogFactory factory;

        #endregion private fields

        #region public methodes

        public Func<string, ILog> GetClassLoggerFunction()
        {
            return (className) => ClassLoggerFunction(className);
        }

        public INamedLogFactory GetFactory()
        {
            return factory;
        }

        public Func<string, ILog> GetNamedLoggerFunction()
        {
            return (name) => NamedLoggerFunction(name);
        }

        /// <summary>
        /// Ensures a configuration exists before the class-logger hook runs, so an override can add
        /// rules to it. ReconfigExistingLoggers afterwards applies those rules to loggers created
        /// earlier.
        /// </summary>
        public void Initialize()
        {
            if (global::NLog.LogManager.Configuration == null)
            {
                global::NLog.LogManager.Configuration = new global::NLog.Config.LoggingConfiguration();
            }
            InitializeClassLogger();
            global::NLog.LogManager.ReconfigExistingLoggers();
        }

        /// <summary>
        /// Hook for subclasses; it does nothing here.
        /// </summary>
        public virtual void InitializeClassLogger()
        {
            
        }

        #endregion public methodes

        #region private methodes

        /// <summary>
        /// Class loggers and named loggers are built the same way: a new NLog around
        /// LogManager.GetLogger for the given name, created on every call.
        /// </summary>
        private ILog ClassLoggerFunction(string className)
        {
            return new NLog(global::NLog.LogManager.GetLogger(className));
        }

        private ILog NamedLoggerFunction(string name)
        {
            return new NLog(global::NLog.LogManager.GetLogger(name));
        }

        #endregion private methodes
    }
}
