/*
 * Sets up error reporting, the log sender and the logging subsystem from Settings and
 * BrandSettings, then opens a dedicated application log file. init runs four steps in order: it
 * sets the error reporter's properties, sets the log sender's static paths and identity,
 * initializes LogManager, and finally creates and activates the named text log under
 * Settings.LogDir. The named log is created only after LogManager.Initialize, so the factory is
 * used once the subsystem is ready. shutdown currently does nothing.
 */
using ErrorHandling;
using Logging;
using Logging.NLog;
using Logging.Targets;
using DaldeNor;
using BelnoZo.Branding;
using BelnoZo.Business;
using System.Collections.Generic;

namespace BelnoZo.Presentation {
    public class LoggingTask {
        /// <summary>
        /// Keys are the upper-case level names, and the default Dictionary comparer is
        /// case-sensitive, so "debug" would not be found while "DEBUG" would.
        /// </summary>
        private static Dictionary<string, LogLevel> _levels = new Dictionary<string, LogLevel>()
        {
            {"ALL", LogLevel.ALL},
            {"DEBUG", LogLevel.DEBUG},
            {"INFO", LogLevel.INFO},
            {"WARN", LogLevel.WARN},
            {"ERROR", LogLevel.ERROR},
            {"FATAL", LogLevel.FATAL},
            {"OFF", LogLevel.OFF}
        };

        public static void init(string logLevel = "") {
            initErrorReporter();
            initLogSender();

            // must init LogManager with instance of ILogManagerInitializer to use logging subsystem
            LogManager.Initialize(new DashboardNLogManagerInitializer());

            // manually set up dedicated (named) log file
            LogManager.NamedFactory
                .CreateDedicatedNamedTextLog(LogTargets.ApplicationLog, Settings.LogDir + System.IO.Path.DirectorySeparatorChar + "applicationlog")
                .Activate();
        }

        private static void initErrorReporter() {

            // The numeric location ID is stored as a string here, while the log sender keeps
            // Settings.LocationID as it is.
            Singleton<ErrorReportManager>.Instance.Reporter.LocationID = Settings.LocationID.ToString();
            Singleton<ErrorReportManager>.Instance.Reporter.SecureLogUrl = Settings.SecureLogUrl;
            // The proxy is looked up for the secure log URL itself, with proxy autodetection taken
            // from Settings.
            Singleton<ErrorReportManager>.Instance.Reporter.SecureProxy = Utilities.ProxyManager.getProxy(Settings.SecureLogUrl, true, Settings.ProxyAutodetection);
        }
        private static void initLogSender() {
            Utilities.LogSender.LogSender.LogPath = Settings.LogFilePath;
            Utilities.LogSender.LogSender.RoamingDatabaseFilePath = Settings.RoamingDatabasePath;
            Utilities.LogSender.LogSender.LocalDatabaseFilePath = Settings.LocalDatabasePath;
            // The archive database folder and the archive file path are both set to the same
            // Settings.ArchivesDir.
            Utilities.LogSender.LogSender.ArchiveDatabaseFolderPath = Settings.ArchivesDir;
            Utilities.LogSender.LogSender.ArchiveFilePath = Settings.ArchivesDir;
            Utilities.LogSender.LogSender.TempFilePath = Settings.TempDir;
            Utilities.LogSender.LogSender.LocationID = Settings.LocationID;
            Utilities.LogSender.LogSender.BrandingName = BrandSettings.AppName;
        }

        public static void shutdown() {
            // nothing to do here at this time
        }
    }
}
