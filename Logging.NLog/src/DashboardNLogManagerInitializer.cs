/*
 * Sets up class logging for the dashboard. It adds a file target writing to
 * Settings.DorneVioLogFile, with size-based, sequence-numbered archives, and a rule sending
 * loggers named "Class-*" into it from the configured level up to Fatal. It then runs the base
 * initialization. The constructor hands the base a ClientCachedNamedNLogfactory.
 */
using BelnoZo.Business;
using global::NLog;
using global::NLog.Config;
using global::NLog.Layouts;
using global::NLog.Targets;

namespace Logging.NLog
{
    using LogManager = global::NLog.LogManager; // NLog's, not Logging's
    using LogLevel = global::NLog.LogLevel;
    public class DashboardNLogManagerInitializer : NLogLogManagerInitializer
    {
        /// <summary>
        /// Static lock serializing this initializer's edits to the global NLog configuration.
        /// </summary>
        private static readonly object syncRoot = new object();

        public DashboardNLogManagerInitializer()
            : base(new ClientCachedNamedNLogfactory())
        {
        }

        public override void InitializeClassLogger()
        {
            lock (syncRoot)
            {
                var fileTarget = new FileTarget("ClassTextLogger")
                {
                    AutoFlush = true,
                    FileName = Settings.DorneVioLogFile,
                    ArchiveAboveSize = Settings.MaxLogSize,
                    ArchiveNumbering = ArchiveNumberingMode.Sequence,
                    ConcurrentWrites = true,
                    KeepFileOpen = false,
                    MaxArchiveFiles = Settings.LogBackups,
                    ArchiveFileKind = FilePathKind.Absolute,
                    Encoding = System.Text.Encoding.UTF8
                };
                // Configuration is null when nothing has configured NLog yet, and AddRule needs an
                // existing configuration.
                if (LogManager.Configuration == null)
                    LogManager.Configuration = new LoggingConfiguration();

                // The onexception block adds a newline and the full exception text only when the
                // event carries an exception.
                fileTarget.Layout = new SimpleLayout("${longdate} ${level:uppercase=true} ${threadname} ${logger} ${message}${onexception:${newline}${exception:format=tostring}}");
                // The level from the settings string is the lower bound and Fatal the upper; the
                // "Class-*" pattern matches any logger name starting with "Class-".
                LogManager.Configuration.AddRule(LogLevelConverter.ToMaxNLogLevel(Logging.LogLevelTag.ToEnum(Settings.LogLevel)), LogLevel.Fatal, fileTarget, "Class-*");

                // Existing loggers see the new rule only after this, so it runs before the base
                // initialization.
                LogManager.ReconfigExistingLoggers();
                base.InitializeClassLogger();
            }
        }
    }
}
