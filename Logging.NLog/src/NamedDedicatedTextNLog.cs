/*
 * Writes a named logger's events to its own file. On activation it adds a file target and a
 * logging rule to the global NLog configuration, and on deactivation it removes them. Both are
 * named after LogName. The rule matches the logger of that name and is final, so those events go
 * only to this file and skip later rules. Activation and deactivation share a static lock because
 * every instance edits the same configuration.
 */
using System;
using System.IO;
using System.Text;
using NLog;

namespace Logging.NLog
{
    public class NamedDedicatedTextNLog : NamedDedicatedNLog, INamedDedicatedTextLog
    {
        #region private vars

        private bool disposed = false;
        private static readonly object syncRoot = new object();

        #endregion private vars
        #region constructors


        /// <summary>
        /// Location always ends with a separator so DoActivate can concatenate it with FileName. A
        /// bare file name gives an empty directory, so Location becomes "." followed by a separator.
        /// </summary>
        public NamedDedicatedTextNLog(string name, string fullFileName, global::NLog.Logger log) : base (name, log)
        {
            // Chains to the two-argument base constructor, so this instance starts inactive and
            // needs an explicit Activate.
            this.FileName = Path.GetFileName(fullFileName);
            this.Location = Path.GetDirectoryName(fullFileName);
            if (Location.Length == 0)
            {
                Location = ".";
            }
            if (!Location.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                Location = Location + Path.DirectorySeparatorChar.ToString();
            }
        }

        /// <summary>
        /// Location and FileName are set before Activate, because DoActivate builds the file path
        /// from them. A call with exactly these four arguments binds here, so it always activates.
        /// </summary>
        public NamedDedicatedTextNLog(string name, string location, string fileName, global::NLog.Logger log) : base(name, log)
        {
            if (!location.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                location = location + Path.DirectorySeparatorChar.ToString();
            }
            this.Location = location;
            this.FileName = fileName;
            Activate();
        }

        /// <summary>
        /// Passes false to the base so that activation waits until Location and FileName are
        /// assigned below.
        /// </summary>
        public NamedDedicatedTextNLog(string name, string location, string fileName, global::NLog.Logger log, bool activate = true) : base(name, log, false)
        {
            if (!location.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                location = location + Path.DirectorySeparatorChar.ToString();
            }
            this.Location = location;
            this.FileName = fileName;
            if (activate)
            {
                Activate();
            }
        }
        #endregion constructors
        #region Dispose prevention

        public string Location { get; }

        public string FileName { get; }

        ~NamedDedicatedTextNLog()

        {
            Dispose(false);
        }

        public override IDedicatedLog DoActivate()
        {
            lock (syncRoot)
            {
                #region prepare file
                if (!Directory.Exists(Location))
                {
                    Directory.CreateDirectory(Location);
                }

                // With Location "logs/" and FileName "app", the log is logs/app.txt and archives
                // are named from logs/app{#}.txt. A file above 10,000,000 bytes is archived, and
                // at most three archives are kept.
                var fileTarget = new global::NLog.Targets.FileTarget(LogName)
                {
                    FileName = Location + FileName + ".txt",
                    AutoFlush = true,
                    ArchiveFileName = Location + FileName + "{#}.txt",
                    ArchiveAboveSize = 10_000_000,
                    ArchiveNumbering = global::NLog.Targets.ArchiveNumberingMode.DateAndSequence,
                    ArchiveDateFormat = "yyyy-MM-dd-HH-mm",
                    ConcurrentWrites = true,
                    KeepFileOpen = false,
                    MaxArchiveFiles = 3,
                    ArchiveFileKind = global::NLog.Targets.FilePathKind.Absolute,
                    Encoding = Encoding.UTF8
                };

                // The renderer must be registered under this name before the layout string that
                // uses it is parsed.
                global::NLog.LayoutRenderers.LayoutRenderer.Register<DedicatedLogRenderer>("dedicated-file-logger");
                fileTarget.Layout = "${dedicated-file-logger}";
                if (global::NLog.LogManager.Configuration == null)
                {
                    global::NLog.LogManager.Configuration = new global::NLog.Config.LoggingConfiguration();
                }
                var loggingRule = new global::NLog.Config.LoggingRule(LogName);
                loggingRule.EnableLoggingForLevels(global::NLog.LogLevel.Trace, global::NLog.LogLevel.Fatal);
                loggingRule.Targets.Add(fileTarget);
                loggingRule.LoggerNamePattern = LogName;
                loggingRule.Final = true;
                global::NLog.LogManager.Configuration.LoggingRules.Add(loggingRule);
                // Loggers already handed out, including the one this object wraps, apply the new
                // rule only after ReconfigExistingLoggers.
                global::NLog.LogManager.ReconfigExistingLoggers();

                #endregion prepare file
                return this;
            }
        }

        public override IDedicatedLog DoDeActivate()
        {
            lock (syncRoot)
            {
                // The target and rule are found by LogName, so they must carry the names
                // DoActivate gave them.
                global::NLog.LogManager.Configuration.RemoveTarget(LogName);
                global::NLog.LogManager.Configuration.RemoveRuleByName(LogName);
                global::NLog.LogManager.ReconfigExistingLoggers();
            }

            return this;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            // Only an explicit Dispose deactivates; on the finalizer path the target and rule stay
            // in the configuration.
            if (disposing)
            {
                DeActivate();
            }

            disposed = true;
            base.Dispose(disposing);
        }

        #endregion Dispose prevention
    }
}
