/*
 * Sends the output of loggers whose names match "Class-*" to the console, and hands out a factory
 * delegate for class loggers.
 */
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using System;

namespace Logging.NLog
{
    public class NLogLogManagerClassLogInitializer : ILogManagerClassLogInitializer
    {
        #region private vars

        private static readonly object syncRoot = new object();

        #endregion private vars

        #region public methodes

        public virtual void InitClassLogger()
        {
            // The static lock serializes reading, extending and writing back the process-wide
            // LogManager configuration across all instances.
            lock(syncRoot)
            {
                var config = global::NLog.LogManager.Configuration ;
                if (config == null)
                {
                    config = new LoggingConfiguration();
                }
                var consoleTarget = new ConsoleTarget("console")
                {
                    Layout = new SimpleLayout("${longdate} ${threadname} ${level:uppercase=true} ${logger} - ${message}${onexception:${newline}${exception:format=tostring}}")
                };
                config.AddRuleForAllLevels(consoleTarget, "Class-*");
                // Assigning the configuration back installs it when it was newly created.
                // ReconfigExistingLoggers then makes loggers obtained earlier pick up the new
                // rule.
                global::NLog.LogManager.Configuration = config;
                global::NLog.LogManager.ReconfigExistingLoggers();
            }
        }

        public Func<String,ILog> GetDefaultClassLoggerFunction()
        {
            // Each delegate call wraps LogManager.GetLogger(className) in a new NLog. Only names
            // beginning with "Class-" reach the console target.
            return (className) => ClassLoggerFunction(className);
        }

        #endregion public methodes

        #region private methodes

        private ILog ClassLoggerFunction(string className)
        {
            return new NLog(global::NLog.LogManager.GetLogger(className));
        }


        #endregion private methodes
    }
}
