/*
 * A dedicated text log that wires itself into NLog's global configuration. On activation it adds a
 * file target and a logging rule, both named LogName, so that messages from the logger of that
 * name go to Location + FileName + ".txt" and are rolled into up to three archives. Deactivation
 * removes that target and rule by the same name. A static lock serializes these configuration
 * edits across instances. Disposing with disposing true deactivates once before the base dispose
 * runs.
 */
using System;
using System.IO;
using System.Text;
using global::NLog;
using global::NLog.Config;
using global::NLog.LayoutRenderers;
using global::NLog.Targets;
using BelnoZo.Business;
using Logging;
using ArchiveNumberingMode = global::NLog.Targets.ArchiveNumberingMode;

namespace Logging.NLog
{
    using LogManager = global::NLog.LogManager; // NLog's, not Logging's
    using LogLevel = global::NLog.LogLevel;
    public class ClientNamedDedicatedTextNLog  : NamedDedicatedTextNLog
    {
        /// <summary>
        /// Static, so every instance of this class shares it; other classes' locks are separate
        /// objects and do not exclude these edits.
        /// </summary>
        private static readonly object syncRoot = new object();

        private bool disposed;
        /// <summary>
        /// Passes false so that DeActivate, which touches the global NLog configuration, is not
        /// called from the finalizer.
        /// </summary>
        ~ClientNamedDedicatedTextNLog()
        {
            this.Dispose(disposing: false);
        }

        public ClientNamedDedicatedTextNLog(string name, string fullFileName, Logger log)
            : base(name, fullFileName, log)
        {
        }

        public ClientNamedDedicatedTextNLog(string name, string location, string fileName, Logger log)
            : base(name, location, fileName, log)
        {
        }

        public ClientNamedDedicatedTextNLog(string name, string location, string fileName, Logger log, bool activate = true)
            : base(name, location, fileName, log, activate)
        {
        }

        public override IDedicatedLog DoActivate()
        {
            try
            {
                return ConfiggerLogger();
            }
            catch (Exception)
            {
                // Any failure while configuring is swallowed, so activation never throws; the log
                // may then have no file target.
                return this;
            }
        }

        private IDedicatedLog ConfiggerLogger()
        {
            lock (syncRoot)
            {
                // FileTarget is given an absolute path inside Location, so the folder is created
                // first if missing.
                if (!Directory.Exists(Location))
                    Directory.CreateDirectory(Location);

                var fileTarget = new FileTarget(LogName)
                {
                    FileName = Location + FileName + ".txt",
                    AutoFlush = true,
                    ArchiveFileName = Location + FileName + "{#}.txt",
                    ArchiveAboveSize = Settings.MaxLogSize,
                    ArchiveNumbering = ArchiveNumberingMode.DateAndSequence,
                    ArchiveDateFormat = "yyyy-MM-dd-HH-mm",
                    ConcurrentWrites = true,
                    KeepFileOpen = false,
                    MaxArchiveFiles = 3,
                    ArchiveFileKind = FilePathKind.Absolute,
                    Encoding = Encoding.UTF8
                };

                // Runs on every activation and registers the renderer under the name the layout
                // below refers to.
                LayoutRenderer.Register<DedicatedLogRenderer>("dedicated-file-logger");

                fileTarget.Layout = "${dedicated-file-logger}";
                // Configuration is null when nothing has configured NLog yet, and rules cannot be
                // added to it then.
                if (LogManager.Configuration == null)
                    LogManager.Configuration = new LoggingConfiguration();

                // The rule name matches LogName so DoDeActivate can remove it with
                // RemoveRuleByName.
                var in_rule1 = new LoggingRule(LogName);
                in_rule1.EnableLoggingForLevels(LogLevel.Trace, LogLevel.Fatal);
                in_rule1.Targets.Add(fileTarget);
                in_rule1.LoggerNamePattern = LogName;
                // Final stops later rules from also handling this logger's messages, so they reach
                // only this file.
                in_rule1.Final = true;
                LogManager.Configuration.LoggingRules.Add(in_rule1);
                // Loggers already obtained from LogManager pick up the new rule only after this
                // call.
                LogManager.ReconfigExistingLoggers();
                return this;
            }
        }

        public override IDedicatedLog DoDeActivate()
        {
            lock (syncRoot)
            {
                // Target and rule are both looked up by LogName, the names given to them in
                // ConfiggerLogger.
                LogManager.Configuration.RemoveTarget(LogName);
                LogManager.Configuration.RemoveRuleByName(LogName);
                LogManager.ReconfigExistingLoggers();
                return this;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls no-ops, so DeActivate runs at most once.
            if (disposed)
                return;

            if (disposing)
                DeActivate();

            disposed = true;

            base.Dispose(disposing);
        }
    }
}
