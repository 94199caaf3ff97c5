/*
 * Drives the desktop client's lifecycle from GUI start to shutdown. Startup runs as a chain: the
 * GUI's started event sets database paths and culture, may ask for a server hostname, and makes
 * sure client settings are downloaded. StartUp then runs the upgrader, the reboot and crash checks
 * and the optional update check, and continueStartUp starts background services and logs accounts
 * on. Shutdown has two stages: ExitApplication closes every initialized workspace asynchronously
 * and counts completions through _lstClosingWorkspaces, and ContinueShutdown stops the services
 * once and hands final disposal to the GUI thread. Many steps are wrapped separately, so a failure
 * is reported through ErrorReportManager and the next step still runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ClientAPI;
using ClientAPI.DashboardLog;
using DeltaSync;
using ErrorHandling;
using IO.Filesystem;
using Logging;
using BelnoZo.Branding;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.API.ApiResponses;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using BelnoZo.Presentation.Notifications;
using BelnoZo.Presentation.Tasks;
using BelnoZo.Upgrade;
using DaldeNor;
using Sync;
using Sync.Utilities;
using SyncLib.Client.DB;
using Unity;
using Threading;
using LogCode = ErrorHandling.LogCode;
using Utilities;
using Utilities.Interfaces;
using Sync.Messaging;
using Client.Workspace.Enums;
using SyncLib.Client.Replica;
using Shell;
using System.Diagnostics;
using Client.Ignores;
using System.Security.Principal;
using Sync.DB;
using AccessControl.Client;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// Controller bound to the IApp GUI interface. It acts only through the handlers attached in
    /// initialise, so the order in which the GUI raises started, openDashboard and exit decides
    /// which of the flows below run.
    /// </summary>
    public class AppController : BaseController<IApp, FormInfo.FormInfo>
    {
        private static readonly ILog Log = LogManager.GetClassLogger(typeof (AppController));

        /// <summary>
        /// Workspaces still waiting for their close to finish during shutdown. ExitApplication
        /// fills it, AppController_CloseDidFinish empties it, and ContinueShutdown runs when it
        /// reaches zero.
        /// </summary>
        private List<Workspace> _lstClosingWorkspaces;
        /// <summary>
        /// Set at the end of a successful ContinueShutdown so later calls do nothing; it stays
        /// false if that stage throws.
        /// </summary>
        private bool _shuttedDown;

        public AppController(IApp pApp) : base(pApp)
        {
        }

        public AppController(IApp pApp, FormInfo.FormInfo pFormInfo) : base(pApp, pFormInfo)
        {
        }

        /// <summary>
        /// Attaches the handlers that make up the startup, dashboard and exit flows. The
        /// invalid-logon handler goes on a static event, so it fires for logon tasks from anywhere
        /// in the process, not just ones created here.
        /// </summary>
        protected override void initialise()
        {
            this._GuiInterface.started += GuiInterface_started;
            this._GuiInterface.exit += GuiInterface_exit;
            this._GuiInterface.encounteredException += GuiInterface_Exception;
            this._GuiInterface.openDashboard += _GuiInterface_openDashboard;
            this._GuiInterface.servicesCalled += _GuiInterface_servicesCalled;
            LogonApiTask.OnInvalidLogon += LogonApiTask_OnInvalidLogon;
        }

        /// <summary>
        /// Relays the GUI's servicesCalled notification to the static servicesCalled event; the
        /// null check skips the call when nothing has subscribed.
        /// </summary>
        private void _GuiInterface_servicesCalled(string pPath, string pUserdata)
        {
            if (servicesCalled != null)
                servicesCalled(pPath, pUserdata);
        }

        /// <summary>
        /// Registers ClientArchiveDataFactory as the IArchiveDataFactory implementation in the
        /// SynclibContainer, so later resolutions of that interface from this container get the
        /// client-side factory.
        /// </summary>
        private static void InitializeUnityContainers()
        {
            SynclibContainer.Get().RegisterType<IArchiveDataFactory, BelnoZo.Presentation.Factory.ClientArchiveDataFactory>();
        }

        /// <summary>
        /// Builds the rsync configuration from the current Settings values and registers it under
        /// the SyncConfig key.
        /// </summary>
        private static void InitializeConfigs()
        {
            var config = new RSyncConfiguration
            {
                IsRsyncEnabled = Settings.EnableRsync,
                MaxFileChangePercentage = Settings.MaxFileChangePercentage,
                MaxDeltaChangePercentage = Settings.MaxDeltaChangePercentage,
                MinFileSize = Settings.MinFileSize,
                TransitionChunkSize = Settings.TransitionChunkSize
            };

            RSyncConfigurations.Instance.AddConfig(RSyncConfigurationKeys.SyncConfig, config);
        }

        /// <summary>
        /// Entry point of startup, raised by the GUI. A failure while setting database locations is
        /// logged and startup continues; a failure while applying the culture is ignored entirely.
        /// The server hostname then decides the branch: either the hostname form is shown and this
        /// method stops, or client settings are checked directly.
        /// </summary>
        private void GuiInterface_started()
        {
            try
            {
                Console.WriteLine("Setting Database locations");
                Console.WriteLine("Setting Roaming Database locations");
                Table.RoamingDatabaseLocation = Settings.RoamingDatabasePath;
                Console.WriteLine("Setting Local Database locations");
                Table.LocalDatabaseLocation = Settings.LocalDatabasePath;
                // These two calls share the try block with the database paths, so if setting a
                // path throws, the container registration and rsync config are skipped here.
                InitializeUnityContainers();
                InitializeConfigs();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Table load error!!: " + ex.Message);
                Log.Error("Failed to set database location, The defaults will be used");
                Log.Error(ex.Message, ex);
            }

            try
            {
                // Any exception from applying the language setting is swallowed and startup
                // carries on.
                GUIManager.setCulture(Settings.Language);
            }
            catch (Exception)
            {
            }

            GUIManager.RunInstaller();

            string localServerHostname = Settings.ServerHostname;
            // Example: with Settings.ServerHostname equal to BrandSettings.ServerHostname and a
            // brand that lists two countries, the form is shown; with the same hostname and no
            // countries, or with any other non-blank hostname, settings are checked straight away.
            if (String.IsNullOrWhiteSpace(Settings.ServerHostname) ||
                (localServerHostname == BrandSettings.ServerHostname && BrandSettings.Countries.Count > 0))
            //show the SetHostnameForm
            {
                // Two continuations are registered: the form receives CheckClientSettings as a
                // delegate, and the ServerHostnameSet event starts a client-settings download
                // whose successful response also leads back to CheckClientSettings.
                Settings.ServerHostnameSet += Settings_ServerHostnameSet;
                GUIManager.show(new SetHostnameFormInfo(CheckClientSettings, localServerHostname));
                return;
            }

            CheckClientSettings();
        }

        /// <summary>
        /// Gate between hostname setup and StartUp. A stored LastClientSettingsUpdateTimeStamp
        /// means settings were fetched before, so startup proceeds immediately. Otherwise a
        /// GetClientSettings request is sent asynchronously, and its handler calls this method
        /// again on success, so StartUp then runs from that callback rather than from this call.
        /// </summary>
        private void CheckClientSettings()
        {
            Console.WriteLine("Checking client settings");
            if (Settings.LastClientSettingsUpdateTimeStamp.HasValue)
            {
                Console.WriteLine("Client settings have been downloaded");
                StartUp();
            }
            else
            {
                Console.WriteLine("Need to retrieve client settings");
                var task = ApiTaskFactory.getInstance().GetClientSettings();
                task.OnApiMsgHandled += GetClientSettingsTask_OnApiMsgHandled;
                task.sendAsync();
            }
        }

        /// <summary>
        /// Second startup stage. It sets up the API endpoints and error reporting, runs the
        /// upgrader, and continues only when the upgrader returned true or threw. A false result
        /// without an exception skips everything inside the large if, leaving only the syncRequired
        /// hook. Within that block, the reboot check and the upgrade failure each end startup
        /// early, crash detection runs before the update check, and the update check hands control
        /// to continueStartUp.
        /// </summary>
        private void StartUp()
        {
            Exception excUpgradeException = null;
            bool blnContinueStartup = false;
            // DBInfoFactory is pointed at the archives directory before anything else in this
            // stage.
            DBInfoFactory.Init(Settings.ArchivesDir);

            ShowStatusIconFormIfOsIswindows();

            try
            {
                // API base URIs come from Settings; a malformed URL string makes the Uri
                // constructor throw, and that exception leaves StartUp.
                Api.Initialize(new Uri(Settings.ControllerApiUrl), new Uri(Settings.StorageApiUrl));
                ErrorReportManager.Instance.Initialize(new DashboardLogsApi());
            }
            catch (Exception)
            {
                throw;
            }

            // UpgradeClient reports through its ref parameters instead of throwing.
            // blnContinueStartup receives the upgrader's result and excUpgradeException receives
            // any exception, which this method acts on further down.
            UpgradeClient(ref excUpgradeException, ref blnContinueStartup);
            InitializeSyncLog();
            InitializeRsync();

            // An upgrade exception also enters this block, so it can be reported once logging and
            // error reporting are ready, and the client can then exit.
            if (blnContinueStartup || excUpgradeException != null)
            {
                InitializeProxyManager();
                try
                {
                    // A command-line argument containing "debug" in any letter case, such as
                    // --Debug, switches logging to DEBUG level; otherwise the empty string is
                    // passed.
                    if (Environment.GetCommandLineArgs().Any(a => a.IndexOf("debug", StringComparison.OrdinalIgnoreCase) >= 0))
                        LoggingTask.init("DEBUG");
                    else
                        LoggingTask.init(string.Empty);

                    Log.Info("Startup...");
                    //log version
                    Log.Info(GetVersion(false));
                    Log.Info(string.Format("LocationID = {0}", Settings.LocationID));
                    Log.Info(string.Format("GUI_Toolkit: {0}", Environment.GetEnvironmentVariable("DORNEVIO_GUI_TOOLKIT")));
                    Log.Info(string.Format("Platform: {0}", CurrentEnvironment.Platform));
                    Log.Info(string.Format("Operating System: {0}", CurrentEnvironment.CurrentOperatingSystem));
                    Log.Info(string.Format("SQLite version: {0}", Table.SQLiteVersion.ToString()));

                    // Both global hooks are attached after logging is set up, so AppDomain crashes
                    // and the ReportStolenHappend signal from API tasks reach their handlers from
                    // this point on.
                    AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                    BaseApiTask.ReportStolenHappend += BaseApiTask_ReportStolenHappend;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("First part of the application startup failed." + ex.Message);
                    ErrorReportManager.Instance.Report(LogCode.Default, "First part of the application startup failed.",
                        ex);
                }
                // The ClientStarting report is sent whether or not the block above failed.
                ErrorReportManager.Instance.Report(LogCode.ClientStarting, "Client startup", null);

                try
                {
                    // A pending reboot ends startup with the reboot form before workspace statuses
                    // or services are touched; if the check itself throws, startup goes on as
                    // though no reboot were needed.
                    if (rebootRequired())
                    {
                        GUIManager.show(new RebootRequiredFormInfo());
                        return;
                    }
                }
                catch (Exception ex)
                {
                    ErrorReportManager.Instance.Report(LogCode.Default,
                        "Checking whether a reboot was required failed at startup. This error will be ignored, and the client will start up.",
                        ex);
                }

                // The upgrade failure is acted on only after the reboot check, so a required
                // reboot takes precedence over the upgrade error message and exit.
                if (excUpgradeException != null)
                {
                    ErrorReportManager.Instance.Report(LogCode.UpdaterRunFailed,
                        "Upgrading the client failed. Client will not start up.", excUpgradeException);
                    MessageBox.show(LocalizedStrings.Upgrade, LocalizedStrings.UpgradeWorkspace_btnUpgrade, MessageBoxButtons.OK);
                    GUIManager.exit(false);
                    return;
                }

                try
                {
                    // Statuses are reset first, then detectCrashAndRecover reads and sets the
                    // Running flag. Both share one try block, so a failure in the reset also skips
                    // crash detection.
                    WorkspaceTask.getInstance().resetAllStatuses();
                    detectCrashAndRecover();
                }
                catch (Exception ex)
                {
                    ErrorReportManager.Instance.Report(LogCode.Default,
                        "Resetting the syncpath statusses, .. at startup failed. This error is ignored.", ex);
                }

                var databaseLocation = Settings.LocalDatabasePath;
                try
                {
                    // Shell provider failures are logged, printed and reported, and startup
                    // continues without the provider.
                    Provider.Initialize();
                }
                catch (Exception ex)
                {
                    Log.Error("Shell Initialization Failed", ex);
                    Console.WriteLine("Shell Initialization Failed. {0}", ex);
                    ErrorReportManager.Instance.Report(LogCode.Default, "Shell Initialization Failed", ex);
                }

                try
                {
                    // With update checks on, continueStartUp runs when UpdaterTask raises
                    // completed. With them off, it is called directly with no updates, zero
                    // versions and a zero deadline, and the forced-version comparison in
                    // continueStartUp is skipped because it sits behind the same setting.
                    if (Settings.CheckForUpdates)
                    {
                        UpdaterTask.completed += continueStartUp;
                        UpdaterTask.checkForUpdates();
                    }
                    else
                    {
                        continueStartUp(false, new Version(0, 0, 0, 0), new Version(0, 0, 0, 0), 0);
                    }
                }
                catch (Exception cex)
                {
                    ErrorReportManager.Instance.Report(LogCode.ClientUpdateFailed, "Failed to perform the software update", cex);
                }
            }

            // Every syncRequired signal from ReplicaManager is passed straight to Syncer.sync with
            // the same workspace and replica. The hook is attached on every path that does not
            // return early above, including the one where the upgrader said not to continue.
            ReplicaManager.syncRequired += (pWorkspace, pReplica) =>
                Syncer.sync(pWorkspace, pReplica);
        }

        /// <summary>
        /// Builds the same rsync configuration as InitializeConfigs from the Settings values at
        /// this point of startup and registers it under SyncConfig.
        /// </summary>
        private static void InitializeRsync()
        {
            var config = new RSyncConfiguration
            {
                IsRsyncEnabled = Settings.EnableRsync,
                MaxFileChangePercentage = Settings.MaxFileChangePercentage,
                MaxDeltaChangePercentage = Settings.MaxDeltaChangePercentage,
                MinFileSize = Settings.MinFileSize,
                TransitionChunkSize = Settings.TransitionChunkSize
            };

            RSyncConfigurations.Instance.AddConfig(RSyncConfigurationKeys.SyncConfig, config);
        }

        /// <summary>
        /// The status icon form is shown only on Windows; other platforms skip it.
        /// </summary>
        private static void ShowStatusIconFormIfOsIswindows()
        {
            if (CurrentEnvironment.Platform == OSPlatform.Windows)
                GUIManager.show(new StatusIconFormInfo());
        }

        /// <summary>
        /// Turns the upgrader's outcome into two ref results, so StartUp can delay acting on a
        /// failure until error reporting is ready. On exception, blnContinueStartup keeps the value
        /// the caller passed in, which is false in StartUp.
        /// </summary>
        private static void UpgradeClient(ref Exception excUpgradeException, ref bool blnContinueStartup)
        {
            // run the upgrader before starting the client, so we don't accidentally block
            // the upgrade process with any of our libraries
            try
            {
                // Matching here is by lower-cased substring, so "DEBUG", "--debug" and "nodebug"
                // all select DEBUG level.
                if (Environment.GetCommandLineArgs().Any(a => a.ToLower().Contains("debug")))
                {
                    LoggingTask.init("DEBUG");
                }
                else
                {
                    LoggingTask.init(string.Empty);
                }

                blnContinueStartup = UpdateTask.run();
            }
            catch (Exception ex)
            {
                excUpgradeException = ex;
            }
        }

        private static void InitializeSyncLog()
        {

            if (Environment.GetCommandLineArgs().Any(a => a.ToLower().Contains("debug")))
            {
            }
        }

        /// <summary>
        /// A failure to set up proxies is reported with the ProxyFailed code and does not stop
        /// startup.
        /// </summary>
        private static void InitializeProxyManager()
        {
            try
            {
                ProxyManager.initialize(new ProxyCreator());
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.ProxyFailed, "Failed to initialize Proxy Manager", ex);
            }
        }

        /// <summary>
        /// Raised once the hostname is stored. It always downloads client settings, even if a
        /// timestamp already exists, and the response handler decides what follows.
        /// </summary>
        private void Settings_ServerHostnameSet(object sender, EventArgs e)
        {
            var task = ApiTaskFactory.getInstance().GetClientSettings();
            task.OnApiMsgHandled += GetClientSettingsTask_OnApiMsgHandled;
            task.sendAsync();
        }

        /// <summary>
        /// Completion handler for the GetClientSettings requests started in this class. It detaches
        /// itself from the task first, so a task that raises the event again does not re-enter
        /// startup. On success it re-runs CheckClientSettings; on failure the status and message go
        /// to the console, the no-settings form is shown, and startup goes no further from here.
        /// </summary>
        private void GetClientSettingsTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetClientSettingsApiResponse> e)
        {
            (sender as IApiTask<GetClientSettingsApiResponse>).OnApiMsgHandled -= GetClientSettingsTask_OnApiMsgHandled;
            if (e.Response.Success)
            {
                CheckClientSettings();
            }
            else
            {
                Console.WriteLine("Failed to retrieve clientsettings");
                Console.WriteLine(e.Response.Status);
                Console.WriteLine(e.Response.Message);
                GUIManager.show(new NoClientSettingsFormInfo());
            }
        }

        /// <summary>
        /// Reacts to the ReportStolenHappend event from an API task by creating a new
        /// ReportStolenTask and calling ReportStolen on it.
        /// </summary>
        private void BaseApiTask_ReportStolenHappend(object sender, EventArgs e)
        {
            var reportStolenTask = new ReportStolenTask();
            reportStolenTask.ReportStolen();
        }

        /// <summary>
        /// Decides whether a reboot is still pending, using the marker file detectReboot.bat in the
        /// config directory. No file means false. On Windows the file's age is compared with the
        /// system uptime; if that comparison throws, the method falls back to comparing net
        /// statistics output with install.log, and any case it still cannot settle answers true.
        /// </summary>
        private bool rebootRequired()
        {
            //simple idea: if the file exists, check the timestamp. Timestamp reset (uptime < 1 minute) ~ reboot
            var rebootRequiredFilePath = Settings.ConfigDir + Path.DirectorySeparatorChar + "detectReboot.bat";

            if (!File.Exists(rebootRequiredFilePath))
            {
                return false;
            }

            //the below will not be used on a non-windows platform -> we can simple return true
            if (DaldeNor.CurrentEnvironment.Platform != DaldeNor.OSPlatform.Windows)
            {
                return true;
            }

            try
            {
                TimeSpan creationTime = new TimeSpan();
                TimeSpan uptime = new TimeSpan();
                var fileInfo = new System.IO.FileInfo(rebootRequiredFilePath);
                if (fileInfo != null)
                {
                    // creationTime holds the file's age here, not its creation timestamp.
                    creationTime = DateTime.Now - fileInfo.CreationTime;

                    //compare uptime and timecreated
                    try
                    {
                        uptime = TimeSpan.FromSeconds(Stopwatch.GetTimestamp() / (double)Stopwatch.Frequency);
                    }
                    catch
                    {
                        var result = Environment.TickCount;
                        if (result < 0)
                            result += Int32.MaxValue;

                        creationTime = TimeSpan.FromMilliseconds(result);
                    }

                    // Example: a file created 30 minutes ago and an uptime of 2 hours give uptime
                    // > age, so the file was written after the last boot and a reboot is still
                    // pending. A file aged 3 hours against 2 hours of uptime predates the boot, so
                    // it is deleted and false is returned.
                    if (uptime > creationTime)
                    {
                        return true;
                    }
                    else
                    {
                        //rebooted, the bat file should've been removed by now
                        Log.Error("System has rebooted, but the detectReboot.bat file hasn't been removed! Removing it now.");
                        try
                        {
                            // A failed delete is only logged and the method still answers false,
                            // so the next start finds the file again and repeats the check.
                            File.Delete(rebootRequiredFilePath);
                        }
                        catch (Exception ex)
                        {
                            Log.Error("An exception occurred when removing the rebootRequired.bat file.");
                            Log.Error(ex.Message);
                            Log.Info(ex.StackTrace);
                        }
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in the uptime comparison are reported, and the method moves on to the
                // install-log comparison below instead of returning.
                ErrorReportManager.Instance.Report(LogCode.Default, "Failed to detect reboot", ex);
            }

            // The install log is expected two directory levels above ProgFilesDir. Example: with
            // ProgFilesDir C:\A\B\C, the path becomes C:\A\install.log.
            var nomakingfolder = Directory.GetParent(Directory.GetParent(Settings.ProgFilesDir).FullName).FullName;
            var installLogPath = nomakingfolder + Path.DirectorySeparatorChar + "install.log";

            //try to compare the lastBootTime to the installed time, if it comes after it, we can assume a reboot happened and the bat file hasn't been removed.
            if (File.Exists(installLogPath))
            {
                //only runs on Windows, as we're pulling the bat file!
                var lastBootTime = GetLastBootTime();

                if (lastBootTime != null)
                {
                    var installedTime = string.Empty;
                    try
                    {
                        // Only the first install.log line containing "Statistics since" is kept;
                        // if none is found, installedTime stays empty and the method falls through
                        // to true.
                        foreach (var line in File.ReadAllLines(installLogPath))
                        {
                            if (line.Contains("Statistics since"))
                            {
                                installedTime = line;
                                break;
                            }
                        }

                        if (installedTime.Contains("Statistics since"))
                        {
                            // If the current net statistics output still contains the exact
                            // "Statistics since" line recorded in install.log, this is treated as
                            // no boot since installation, so the reboot is still pending. A
                            // different line means the machine has booted since then, and the
                            // marker file is removed.
                            if (lastBootTime.Contains(installedTime))
                            {
                                return true;
                            }
                            else
                            {
                                //rebooted, the bat file should've been removed by now
                                Log.Error("System has rebooted, but the detectReboot.bat file hasn't been removed! Removing it now.");
                                try
                                {
                                    File.Delete(rebootRequiredFilePath);
                                }
                                catch (Exception ex)
                                {
                                    Log.Error("An exception occurred when removing the rebootRequired.bat file.");
                                    Log.Error(ex.Message);
                                    Log.Info(ex.StackTrace);
                                }
                                return false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Read errors are only logged, and the method ends with true.
                        Log.Error("An exception occurred when reading the lastBootTime file.");
                        Log.Error(ex.Message);
                        Log.Info(ex.StackTrace);
                    }
                }
            }

            // Reached when no check gave a verdict: the uptime check threw, install.log is
            // missing, the boot time could not be read, or no matching line was found. Answering
            // true keeps the reboot form in place.
            return true;
        }
        /// <summary>
        /// Runs "net statistics workstation" with redirected standard output, waits for it to exit
        /// and returns the full trimmed output. The result is null when the output lacks
        /// "Statistics since" or when starting or reading the process throws; rebootRequired treats
        /// null as no boot time available.
        /// </summary>
        private static string GetLastBootTime()
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo("net", "statistics workstation");
                psi.RedirectStandardOutput = true;
                psi.UseShellExecute = false;
                var result = string.Empty;
                using (Process proc = Process.Start(psi))
                {
                    proc.Exited += new EventHandler((sender, e) => { });
                    proc.EnableRaisingEvents = true;
                    proc.Start();
                    proc.WaitForExit();
                    result = proc.StandardOutput.ReadToEnd();
                }
                if (!result.Contains("Statistics since"))
                {
                    Log.Error("An exception occurred when detecting the last Boot Time: invalid output was returned:");
                    Log.Debug(result);
                    return null;
                }

                return result.Trim();
            }
            catch (Exception ex)
            {
                Log.Error("An exception occurred when detecting the last Boot Time.");
                Log.Error(ex.Message);
                Log.Info(ex.StackTrace);
            }

            return null;
        }

        /// <summary>
        /// Picks the form for a dashboard request by account state. No accounts at all opens the
        /// add-account wizard. Accounts that are all logged off open the logon form. At least one
        /// logged-on account opens the dashboard.
        /// </summary>
        private void _GuiInterface_openDashboard()
        {
            if (AccountFactory.GetAll().Count == 0)
            {
                Log.Info("No Accounts Found: showing AddAccount Wizard.");
                GUIManager.show(new AddAccountWizardFormInfo());
            }
            else if (AccountFactory.getLoggedOnAccounts().Count == 0)
            {
                Log.Info("No Logged on Accounts Found: showing Logon form.");
                GUIManager.show(new LogonFormInfo());
            }
            else
                GUIManager.show(new DashboardFormInfo());
        }

        /// <summary>
        /// Third startup stage, called by UpdaterTask.completed or directly from StartUp; its
        /// parameters follow that event's signature. Each service starts in its own try block, so a
        /// failure is reported and the next one still starts. A forced version newer than the
        /// installed client stops the sequence after the dashboard API and shows the update form
        /// instead. Only a failure of the account logon step shuts the client down.
        /// </summary>
        private void continueStartUp(bool pUpdatesAvailable, Version pForceVersion, Version pAvailableVersion, int? pDeadline)
        {
            try
            {
                Filesystem.Instance.StartReadOnlyDrive();
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.StartupServiceFailed, "Failed to start ReadOnlyDrive. This exception is ignored.", ex);
            }

            try
            {
                ConnectionTask.init();
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.StartupServiceFailed, "Failed to start ConnectionWatcher. This exception is ignored.", ex);
            }

            try
            {
                WorkspaceUpdater.GetInstance();
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.Default, "Initializing the Workspace updater failed", ex);
            }

            try
            {
                LockUpdater.GetInstance();
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.Default, "Initializing the lock updater failed", ex);
            }


            try
            {
                PollTask.StartPolling();
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.CommunicationFailed, "Failed to start Polling at client startup! this error will be ignored.", ex);
            }

            try
            {
                DashboardApiTask.initialize();
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.DashboardApiTaskFailed, "Failed to start Dashboard Api Task at client startup! This error will be ignored. The Dashboard Api won't work!", ex);
                GUIManager.notify<ShellExtentionInitFailedNotification>();
            }

            if (Settings.CheckForUpdates)
            {
                // The handler detaches itself, so a later completed event does not start these
                // services a second time.
                UpdaterTask.completed -= continueStartUp;
                if (pForceVersion > Settings.ClientVersion)
                {
                    GUIManager.show(new UpdateAvailableFormInfo(pDeadline, pForceVersion, pAvailableVersion));
                    return;
                }
            }

            try
            {
                LocalDiskSpaceTask.init();
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.StartupServiceFailed, "Failed to start ConnectionWatcher. This exception is ignored.", ex);
            }

            try
            {
                DatabaseConsistencyChecker.init();
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.StartupServiceFailed, "Failed to start DatabaseConsistencyChecker. This exception is ignored.", ex);
            }

            try
            {
                NewSyncTask.Init();
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.NewSyncTaskFailed, "Failed to start NewSyncTask. This exception is ignored.", ex);
            }

            try
            {
                // Logon is the last step. If it throws, the user is told the client will shut down
                // and GUIManager.exit(false) is called.
                logonAllAccounts();
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.StartupFailed, "Failed to execute logonAllAccounts @ startup. Client will not start up.", ex);
                MessageBox.show($"An unknown error has occurred. A report of this error has been sent to {BrandSettings.AppDisplayName} support.{System.Environment.NewLine} {System.Environment.NewLine}If this problem persists, rebooting your computer or reinstalling the software could help.{System.Environment.NewLine}{System.Environment.NewLine}Should you require any help, don't hesitate to contact {BrandSettings.AppDisplayName} support on: {Settings.CustomerSupportUrl}.{System.Environment.NewLine}{System.Environment.NewLine}{BrandSettings.AppDisplayName} will now shut down.", $"{BrandSettings.AppDisplayName} - Unknown Error", MessageBoxButtons.OK);
                GUIManager.exit(false);
            }
        }

        /// <summary>
        /// Reports exceptions the GUI raises through encounteredException with the
        /// UnknownExceptionTreshold code; it does not stop or restart anything.
        /// </summary>
        private void GuiInterface_Exception(Exception ex)
        {
            ErrorReportManager.Instance.Report(LogCode.UnknownExceptionTreshold, "The 'Application' raised an Exception Event: Threading exception? This might be reported twice (because it might be caught by the ThreadSwitchers as well). : Serious!", ex);
        }

        /// <summary>
        /// AppDomain handler attached during StartUp. It casts ExceptionObject to Exception and
        /// reports it as AppDomainCrashed.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = (Exception)e.ExceptionObject;

            ErrorReportManager.Instance.Report(LogCode.AppDomainCrashed, "An unhandled exception occurred in the current AppDomain: Serious!", ex);
        }

        /// <summary>
        /// Handler for the static invalid-logon event. The account is looked up by the event's
        /// email and an unknown email is ignored. Otherwise the account is logged off, passing true
        /// where ExitApplication passes false, and the invalid-credentials notification is raised.
        /// </summary>
        private void LogonApiTask_OnInvalidLogon(object sender, InvalidLogonEventArgs e)
        {
            var acc = AccountFactory.getByEmail(e.Email);
            if (acc != null)
            {
                Log.Info("LogonAPI returned not logged on for user " + acc.ServerUserName + ". Logging off this user.");
                AccountTask.getInstance().logoffAccount(acc, true);

                GUIManager.notify<InvalidCredentialsNotification>();
            }
        }

        /// <summary>
        /// First shutdown stage. With bShowWarning set and any workspace syncing or indexing, it
        /// only shows a warning form and returns, leaving shutdown to a later call. Otherwise it
        /// stops replicas, refreshes workspaces, logs off accounts, clears the Running flag and
        /// starts closing every initialized workspace; ContinueShutdown runs once the last close
        /// finishes. Any exception cancels all critical operations and exits the process with code
        /// 0.
        /// </summary>
        public void ExitApplication(bool bShowWarning)
        {
            try
            {
                //warn if still syncing
                int intCount = WorkspaceFactory.getInitializedBySyncState(SyncState.Syncing).Count;
                // Example: one workspace syncing and two indexing give a count of 3, which
                // triggers the warning when it is requested; GuiInterface_exit passes false, so
                // the exit event never shows it.
                intCount += WorkspaceFactory.getInitializedBySyncState(SyncState.Indexing).Count;
                if (bShowWarning && intCount > 0)
                {
                    GUIManager.show(new CloseWhileSyncWarningFormInfo());
                    return;
                }

                Log.Info("Shutdown...");

                ReplicaManager.Shutdown();
                // refresh properties
                WorkspaceFactory.Update(WorkspaceFactory.GetAll());

                // logoff all accounts
                AccountFactory.getLoggedOnAccounts().ForEach(acc => AccountTask.getInstance().logoffAccount(acc, false));

                // Clearing this flag marks a clean exit. detectCrashAndRecover reads it on the
                // next start and treats a flag that is still true as a crash.
                Settings.Running = false; // db flag

                List<Workspace> lst = WorkspaceFactory.getInitialized();
                // AppController_CloseDidFinish counts down this copy, so removals from it do not
                // touch lst.
                _lstClosingWorkspaces = new List<Workspace>(lst);

                // ThreadSwitcher(s) are disposed in ContinueShutdown
                WorkspaceTask.getInstance().CloseDidFinish += AppController_CloseDidFinish;
                WorkspaceUpdater.GetInstance().Clean();

                // The CloseDidFinish handler is attached before the first CloseAsync, so even a
                // close that finishes immediately is counted. With no initialized workspaces no
                // close event will come, so ContinueShutdown is called directly.
                if (lst.Count > 0)
                {
                    // fire: WorkspaceTask.getInstance().CloseDidFinish => when one workspace is closed
                    foreach (Workspace ws in lst)
                    {
                        WorkspaceTask.getInstance().CloseAsync(ws);
                    }
                }
                else
                {
                    ContinueShutdown();
                }
            }
            catch
            {
                CriticalCancelationManager.Instance.CancellAll(
                    new CancellationInfo("Application", "Exeption on exit"));

                // Gracefull Shutdown failed => process kill
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Second shutdown stage, reached from AppController_CloseDidFinish or directly from
        /// ExitApplication. The lock and the _shuttedDown flag let its body complete at most once.
        /// It leaves the read-only drive, ignoring errors, stops the tasks that continueStartUp
        /// started, vacuums the database, shuts logging down and queues final disposal on the GUI
        /// thread. If a step throws, critical operations are cancelled and the process exits with
        /// code 0.
        /// </summary>
        private void ContinueShutdown()
        {
            lock (this)
            {
                if (!_shuttedDown)
                {
                    try
                    {
                        Log.Info("Continue shutdown...");

                        try
                        {
                            Filesystem.Instance.ExitReadOnlyDrive();
                        }
                        catch { }

                        // Cancel all timers
                        ConnectionTask.stop();
                        LocalDiskSpaceTask.stop();
                        DatabaseConsistencyChecker.stop();
                        DashboardApiTask.shutDown();
                        NewSyncTask.stop();


                        Table.VACUUM();

                        Log.Info(string.Format("Shutdown complete [exit code = {0}]", Environment.ExitCode));
                        LoggingTask.shutdown();

                        // Execute last on GUI + shell destroy
                        new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.GuiSwitcher).runAsync(
                            delegate
                            {
                                // Runs on the GUI thread. Thread switchers are disposed and
                                // critical operations cancelled first, and _GuiInterface.Shutdown
                                // is still called if that disposal throws, because it sits outside
                                // the try.
                                try
                                {
                                    ThreadSwitcherFactory.DisposeAll();
                                    CriticalCancelationManager.Instance.CancellAll(
                                        new CancellationInfo("Application", "Shutdown"));
                                }
                                catch (Exception ex)
                                {
                                    ErrorReportManager.Instance.Report(LogCode.Default, "Disposing of all running threads at shutdown failed! possibly, these clients keep running without the user seeing it.", ex);
                                }
                                _GuiInterface.Shutdown();
                            });

                        Log.Info("Shutdown completed successfully");
                        // Set only when every step above returned; an exception skips it and goes
                        // to the forced exit.
                        _shuttedDown = true;
                    }
                    catch
                    {
                        try
                        {
                            CriticalCancelationManager.Instance.CancellAll(new CancellationInfo("Application",
                                "Exeption on shutdown"));

                            Environment.Exit(0);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called once per closed workspace. When the list becomes empty, the handler detaches
        /// itself before continuing, so later close events do not call ContinueShutdown again.
        /// Example: with two workspaces closing there are two calls, and only the second reaches
        /// ContinueShutdown.
        /// </summary>
        private void AppController_CloseDidFinish(Workspace workspace)
        {
            _lstClosingWorkspaces.Remove(workspace);
            if (_lstClosingWorkspaces.Count < 1)
            {
                WorkspaceTask.getInstance().CloseDidFinish -= AppController_CloseDidFinish;
                ContinueShutdown();
            }
        }

        public string GetVersion(bool pUserFriendly)
        {
            Version oAssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            string strVersion;
            if (pUserFriendly)
            {
                strVersion = string.Format("{0}.{1}.{2}",
                    oAssemblyVersion.Major,
                    oAssemblyVersion.Minor,
                    oAssemblyVersion.Build);
            }
            else
            {
                strVersion = oAssemblyVersion.ToString();
            }
            return strVersion;
        }

        /// <summary>
        /// Exit handler from the GUI. It first detaches the startup, exit, exception and dashboard
        /// handlers, so a second exit event cannot run shutdown again. It then runs shutdown
        /// without the sync warning, and a failure there is only reported.
        /// </summary>
        private void GuiInterface_exit()
        {
            this._GuiInterface.started -= GuiInterface_started;
            this._GuiInterface.exit -= GuiInterface_exit;
            this._GuiInterface.encounteredException -= GuiInterface_Exception;
            this._GuiInterface.openDashboard -= _GuiInterface_openDashboard;

            try
            {
                ExitApplication(false);
            }
            catch (Exception e)
            {
                ErrorReportManager.Instance.Report(LogCode.Default, "Client shutdown failed!", e);
            }
        }

        /// <summary>
        /// Sends one account-status check per stored account asynchronously, and each response sets
        /// that account's AllowRememberPassword. With no accounts the add-account wizard opens. If
        /// any accounts are logged off, LogonHeadless is used only when every one of them has a
        /// stored encrypted password and allows remembering it; otherwise the logon form opens.
        /// Exceptions reach continueStartUp, which then shuts the client down.
        /// </summary>
        private static void logonAllAccounts()
        {
            var accounts = BelnoZo.Business.AccountFactory.getInstance().GetAll();
            foreach (Account account in accounts)
            {
                var task = ApiTaskFactory.getInstance().CreateCheckAccountStatusApiTask(account.Email);

                //Logon
                task.OnApiMsgHandled += (o, e) =>
                {
                    // account is the foreach variable, which C# captures per iteration, so each
                    // handler updates its own account.
                    if (account != null)
                    {
                        account.AllowRememberPassword = e.Response.AllowPassword;
                    }
                };
                task.sendAsync();
            }

            //then continue with the logging in if we have at least one account
            if (accounts.Count == 0)
            {
                Log.Info("No Accounts Found: showing AddAccountWizard.");
                GUIManager.show(new AddAccountWizardFormInfo());
                return;
            }

            List<Account> accs = BelnoZo.Business.AccountFactory.getInstance().getLoggedOffAccounts();
            // With accounts present but none logged off, nothing more is shown here.
            if (accs.Count > 0)
            {
                if (AreAllAccountsSetToAutoLogin(accs))
                {
                    LogonHeadless();
                }
                else
                {
                    Logon();
                }
            }
        }

        private static bool GetAllowRememberPassword(string email)
        {
            CheckAccountStatusApiResponse lastResponse = null;
            var task = ApiTaskFactory.getInstance().CreateCheckAccountStatusApiTask(email);

            //Logon
            task.OnApiMsgHandled += (o, e) =>
            {
                lastResponse = e.Response;
            };
            task.sendAsync();

            for (int i = 0; i < 1000 && lastResponse == null; i += 100)
            {
                System.Threading.Thread.Sleep(100);
            }

            if (lastResponse == null)
            {
                return false;
            }
            return lastResponse.AllowPassword;
        }

        private static void Logon()
        {
            GUIManager.show(new LogonFormInfo());
        }

        /// <summary>
        /// Creates a HeadlessLogonController, initialises it and loads the account;
        /// logonAllAccounts does not use the returned value.
        /// </summary>
        private static bool LogonHeadless()
        {
            var controller = new HeadlessLogonController();
            controller.initialise();
            return controller.loadAccount();
        }

        /// <summary>
        /// An account with a null StoredPwdEnc or with AllowRememberPassword set to false makes the
        /// result false; the caller only passes non-empty lists, and an empty one would give true.
        /// </summary>
        private static bool AreAllAccountsSetToAutoLogin(List<Account> accounts)
        {
            foreach (Account account in accounts)
            {
                if (account.StoredPwdEnc == null || account.AllowRememberPassword == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Settings.Running is still true here only if the previous run did not reach
        /// ExitApplication. In that case, workspaces whose replica type is outside the
        /// virtual-drive options get FullSyncStatus reset to NotInProgress, and a crash is reported
        /// if at least one such workspace exists. The flag is then set to true for this run whether
        /// or not a crash was found.
        /// </summary>
        private static void detectCrashAndRecover()
        {
            // try to detect crash. e.g. ws state is synchronizing, but we are not synchronizing
            if (Settings.Running)
            {
                IEnumerable<Workspace> lst = BelnoZo.Business.WorkspaceFactory.getInstance().getActive().Where(FilterFullSyncWS);
                foreach (Workspace ws in lst)
                {
                    if (ws.FullSyncStatus != FullSyncState.NotInProgress)
                    {
                        ws.FullSyncStatus = FullSyncState.NotInProgress;
                    }
                }
                // lst is a deferred Where query, so Any evaluates FilterFullSyncWS again over the
                // active workspaces.
                if (lst.Any())
                {
                    //report to management
                    ErrorReportManager.Instance.Report(LogCode.ClientCrashDetected, "The Dashboard didn't exit properly the previous time.", null);
                    // dump states
                    Log.Error("The Dashboard didn't exit properly the previous time.");
                }
            }

            // Update DB
            Settings.Running = true;
        }

        /// <summary>
        /// Keeps a workspace only when its local replica type is none of the five options listed,
        /// including VDR_NOVDRIVE. For example, a workspace whose replica is VDR_VDRIVEREADONLY is
        /// left out of crash recovery.
        /// </summary>
        private static bool FilterFullSyncWS(Workspace ws)
        {
            VirtualDriveImportOptions pVirtualDriveImportOption = BelnoZo.Business.LocalReplicaFactory.getInstance().getByWorkspace(ws).Type;

            var SystemVirtualDrivers = new List<VirtualDriveImportOptions>() {
              VirtualDriveImportOptions.VDR_NOVDRIVE,
              VirtualDriveImportOptions.VDR_VDRIVE,
              VirtualDriveImportOptions.VDR_VDRIVEREADONLY,
              VirtualDriveImportOptions.VDR_VDRIVEALTERED,
              VirtualDriveImportOptions.VDR_VDRIVEREADONLYALTERED
          };

            return !(SystemVirtualDrivers.Contains(pVirtualDriveImportOption));
        }

        private bool IsAdminAccount()
        {
            //running the "groups YOURUSERNAME" command works on Solaris, OSX and Linux
            var groupsCheck = new ProcessStartInfo("/usr/bin/groups", WindowsIdentity.GetCurrent().Name);
            groupsCheck.RedirectStandardOutput = true;
            groupsCheck.UseShellExecute = false;

            var result = String.Empty;

            using (Process proc = Process.Start(groupsCheck))
            {
                proc.Exited += new EventHandler((sender, e) => { });
                proc.EnableRaisingEvents = true;
                proc.Start();
                result = proc.StandardOutput.ReadLine();
                proc.WaitForExit();
            }

            var groups = new List<string>(result.Split(' '));

            if (!groups.Contains("admin"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Static, so subscribers receive services calls relayed by any AppController instance;
        /// _GuiInterface_servicesCalled raises it with the path and user data.
        /// </summary>
        public static event genericEventHandler<string, string> servicesCalled;
    }
}
