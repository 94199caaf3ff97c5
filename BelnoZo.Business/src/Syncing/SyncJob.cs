/*
 * Runs one synchronization of a workspace by launching an external process and turning its output
 * lines into conflict, failed-path, progress and connection events. start fetches the sync info
 * asynchronously, and its callback opens the log, checks cancellation, need and permission, builds
 * the script and starts the process with two reader threads. Each output line is logged and passed
 * to HandlerFactory.handle with this job as callback, which fills the conflict and failed-path
 * dictionaries. On exit, objProcess_Exited waits for the readers, derives the result and calls
 * onSyncCompleted, which reports only once, logs a summary, closes the log and raises
 * syncCompleted.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Logging;
using Problems.Sync;
using ErrorHandling;
using DaldeNor;
using SyncLib.DB.Models;
using SyncLib.Client.Replica;

using Ignores;



using Sync;
using Sync.Replica;
using Utilities;
using BelnoZo.Business.ReplicaIgnores;
using File = System.IO.File;

namespace BelnoZo.Business.Syncing
{
    /// <summary>
    /// A job is single-use: the completion guard, the flags and the collected dictionaries are
    /// never reset, so a second start on the same instance cannot report completion again. The
    /// IHandlerCallback methods are called from the reader threads, not from the thread that called
    /// start.
    /// </summary>
    public class SyncJob : ISyncJob, IHandlerCallback
    {
        #region ctor

        /// <summary>
        /// The local replica is looked up once, by the sync info name; addFailedPath uses it to
        /// build paths and to find the replica events of a failed path.
        /// </summary>
        public SyncJob( ISyncInfo pSyncInfo, ISyncSettings pSyncSettings )
        {
            _objSyncInfo    = pSyncInfo;
            _objSyncSettings= pSyncSettings;
            _localReplica = ReplicaManager.Get(_objSyncInfo.Name);
        }

        #endregion ctor

        #region events
        #region PUBLIC
        public event EventHandler started;
        public event CompletedEventHandler syncCompleted;
        public event EventHandler syncJobFinished;
        /// <summary>
        /// These two events are static, so a subscriber receives them from every SyncJob instance;
        /// the sender argument tells which job raised them.
        /// </summary>
        public static event EventHandler noConnection;
        public static event EventHandler successfulConnection;
        public event EventHandler noAccess;
        public event EventHandler quotaExceeded;
        public event ProgressEventHandler progress;
        public event ErrorEventHandler error;
        public event PathEvent beginPath;
        public event PathEvent endPath;
        #endregion PUBLIC
        #endregion events
        #region event helpers

        /// <summary>
        /// Raised only after the process has been started, from the fetch callback.
        /// </summary>
        private void onStarted()
        {
            if (_objSyncLog != null) _objSyncLog.writeLine(String.Format("Starting Synchronization for {0}", _objSyncInfo.Name));
            if (started != null) started(this, new EventArgs());
        }

        /// <summary>
        /// Does nothing when no workspace is registered under the sync info name. A status of
        /// Scheduled or Sending is moved back to Started before syncJobFinished is raised. Within
        /// this class it runs only from onSyncCompleted, when syncCompleted has no subscriber.
        /// </summary>
        public void onFinished()
        {
            if (Workspace == null) return;
            if (Workspace.SyncStatus == SyncState.Scheduled || Workspace.SyncStatus == SyncState.Sending) Workspace.SyncStatus = SyncState.Started;
            if (syncJobFinished != null) syncJobFinished(this, new EventArgs());
        }

        /// <summary>
        /// An event when a job has finish syncing
        /// This event will trigger the GUI to continue with the sync cycle
        /// and resume file monitoring.
        /// </summary>
        /// <param name="pResult">Result code (success, error code)</param>
        /// <param name="pNewFullSyncRequired">whether the webserver needs to reset this workspace</param>
        /// <param name="pFailedPaths">list of failed paths</param>
        private void onSyncCompleted(int pResult, bool pArchiveRemovalRequired, bool pNewFullSyncRequired, Dictionary<String,FailedPathInfo> pFailedPaths, List<ConflictInfo> pConflicts)
        {
            // Only the first completion of a job is reported.
            if (Interlocked.Exchange(ref _iCompletionReported, 1) == 1) return;
            // Hours, Minutes and Seconds are the TimeSpan components, so the subtractions leave
            // them unchanged. A span of 1:05:30 gives 1, 5 and 30. Whole days are not part of
            // Hours. The start time is the construction time unless the process was started, in
            // which case it is reset at launch.
            TimeSpan  lSpan     = DateTime.Now.Subtract(_dtmStartTime);
            int lHours    = lSpan.Hours;
            lSpan               = lSpan.Subtract(new TimeSpan(lHours, 0, 0));
            int lMinutes  = lSpan.Minutes;
            lSpan               = lSpan.Subtract(new TimeSpan(0, lMinutes, 0));
            int lSeconds  = lSpan.Seconds;

            if (_objSyncLog != null) _objSyncLog.writeLine(string.Format(" --> Synchronization Completed for {0}", _objSyncInfo.Name) + " on " +  DateTime.Now.ToString(DateTimeFormatter.GetShortDateLongTimeFormatFromCurrentWindowsUser()) );
            if (_objSyncLog != null) _objSyncLog.writeLine(string.Format(" --> Completed in {0} Hours, {1} Minutes and {2} Seconds", lHours, lMinutes, lSeconds));
            // The sync type is only worth logging when a sync actually ran.
            if ( SyncInfo.SyncRequired)
            {
                if (_objSyncLog != null) _objSyncLog.writeLine(string.Format(" --> SyncType: {0}", _objSyncInfo.SyncType.ToString()));
            }
            
            if (_objSyncLog != null) _objSyncLog.writeLine(string.Format(" --> SyncDirection: {0}", _objSyncInfo.SyncDirection.ToString()));
            if (_objSyncLog != null) _objSyncLog.writeLine(string.Format(" --> Result: {0}", pResult));
            // Compares the raw code, so this prints True only when the caller passed the Cancelled
            // value itself.
            if (_objSyncLog != null) _objSyncLog.writeLine(string.Format(" --> Cancelled: {0}", pResult == (int)SyncResult.Cancelled));
            if (_blnArchiveRemovalRequired)
            {
                if (_objSyncLog != null) _objSyncLog.writeLine(" --> The Archives were invalid and will be removed for the next Sync!");
            }
            
            // Enum.ToObject accepts integers that match no named member, so an unknown exit code
            // passes through as an unnamed SyncResult value. lResult stays Cancelled only if the
            // conversion throws.
            SyncResult lResult  = SyncResult.Cancelled;
            try
            {
                lResult = (SyncResult)Enum.ToObject(typeof(SyncResult), pResult);
            }
            catch(Exception)
            {
                if (_objSyncLog != null) _objSyncLog.writeLine("--> #Invalid Result returned #");
            } 
                      
            // Every caller passes a non-null list, so no null check is made here, unlike for
            // pFailedPaths.
            if (pConflicts.Count>0)
            {
                if (_objSyncLog != null) _objSyncLog.writeLine(" --> Conflicts: ");
                foreach (ConflictInfo lConflict in pConflicts)
                {
                    if (_objSyncLog != null) _objSyncLog.writeLine(string.Format("     -{0}", lConflict.ToString()));
                }
            }

            if ( pFailedPaths != null && pFailedPaths.Count>0 )
            {
                if (_objSyncLog != null) _objSyncLog.writeLine(" --> Failed Paths: ");
                // The inner catch lets a single bad entry be logged as unknown while the loop goes
                // on with the next one. The outer catch covers a failure of the enumeration
                // itself.
                try
                {
                    foreach ( KeyValuePair<String, FailedPathInfo> lFailedPath in pFailedPaths)
                    {
            
                            try
                            {
                                if (_objSyncLog != null) _objSyncLog.writeLine(string.Format("     -'{0}' [{1}]", lFailedPath.Key, lFailedPath.Value.SyncError.ToString()));
                            }
                            catch (Exception e)
                            {
                                Singleton<ErrorReportManager>.Instance.Report(MacroCode.Message900, "Failed to loop over the Failed SyncPaths. This is just for the activity window/logging. No impact on the user.", e);
                                if (_objSyncLog != null) _objSyncLog.writeLine(String.Format("     -*Unknown: an error occurred while looping over the failed paths*"));
                            }
                    
                    }
                }
                catch (Exception e)
                {
                    Singleton<ErrorReportManager>.Instance.Report(MacroCode.Message900, "Failed to loop over the Failed SyncPaths. This is just for the activity window/logging. No impact on the user.", e);
                    if (_objSyncLog != null) _objSyncLog.writeLine(String.Format("     -*Unknown Failed Paths: an error occurred while looping over the failed paths*"));
                }
            }
            
            // The log is closed before listeners run. A later writeLine on this SyncLog hits a
            // closed writer, and SyncLog swallows the resulting ObjectDisposedException, so those
            // lines are lost.
            if (_objSyncLog != null) _objSyncLog.close(); 

            // onFinished runs here only when nobody listens to syncCompleted; with a listener,
            // this method does not call it.
            if (syncCompleted != null)              
                syncCompleted(this, new CompletedEventArgs(lResult, pArchiveRemovalRequired, pNewFullSyncRequired, pFailedPaths, pConflicts));
            else
                onFinished();
        }

        #endregion event helpers

        #region methods

        /// <summary>
        /// The handler is attached before fetchAsync, so a completion raised while fetchAsync is
        /// still running is not missed.
        /// </summary>
        public void start()
        {
            _objSyncInfo.fetchCompleted += new completeDel(_objSyncInfo_fetchCompleted);
            _objSyncInfo.fetchAsync();
        }

        /// <summary>
        /// Only a Verification sync passes the event list to the sync info. For every other type
        /// both arguments are ignored, and the plain start runs.
        /// </summary>
        public void start(Sync.SyncType pSyncType, List<Event> pEvents)
        {
            if (pSyncType == Sync.SyncType.Verification)
            {
                _objSyncInfo.SetVerificationSyncInfo(pSyncType, pEvents);
            }
            start();
        }
        
        void _objSyncInfo_fetchCompleted()
        {
            // Detaching here keeps a later fetch on the same sync info from running this job's
            // callback again.
            _objSyncInfo.fetchCompleted -= new completeDel(_objSyncInfo_fetchCompleted);

            _objSyncLog = new SyncLog(string.Format("{0}{1}{2}{1}unison.{2}.log", _objSyncInfo.LogDir, Path.DirectorySeparatorChar, _objSyncInfo.Name), _objSyncInfo.Name, SyncInfo.SyncRequired);

            // cancel called during the fetch finds no process and runs objProcess_Exited directly,
            // which already reports a cancelled completion. This second report is dropped by the
            // guard in onSyncCompleted. The checks run in order: cancelled, then not required
            // (reported as success), then not allowed (reported as cancelled).
            if (_blnCancelled)
            {
                if (_objSyncLog != null) _objSyncLog.writeLine("Sync was cancelled while fetching SyncInfo");
                //need to cleanup on cancel as well...
                if (_objSyncScriptBuilder != null) _objSyncScriptBuilder.cleanup();
                onSyncCompleted((int)SyncResult.Cancelled, false, false, new Dictionary<string, FailedPathInfo>(), new List<ConflictInfo>());
                return;
            }

            if (!SyncInfo.SyncRequired)
            {
                if (_objSyncLog != null) _objSyncLog.writeLine("No Sync Required");
                if (_objSyncScriptBuilder != null) _objSyncScriptBuilder.cleanup();
                onSyncCompleted((int)SyncResult.FinishedSuccess, false, false, new Dictionary<string, FailedPathInfo>(), new List<ConflictInfo>());
                return;
            }
            
            if (!SyncInfo.SyncAllowed)
            {
                if (_objSyncLog != null) _objSyncLog.writeLine("Sync not allowed, or an error occurred while fetching Sync Data");
                if (_objSyncScriptBuilder != null)_objSyncScriptBuilder.cleanup();
                onSyncCompleted((int)SyncResult.Cancelled, false, false, new Dictionary<string, FailedPathInfo>(), new List<ConflictInfo>());
                return;
            }
            //start synching
            
            _blnBusy = true;

            try
            {
                //Get the Sync Script Builder from the SyncScriptBuilderFactory
                _objSyncScriptBuilder = SyncScriptBuilderFactory.getSyncScriptBuilder(_objSyncInfo, _objSyncSettings);

                //if the builder could not be created, cleanup and try again in X seconds...
                if (_objSyncScriptBuilder == null)
                {
                    if (_objSyncLog != null) _objSyncLog.writeLine("SyncScriptBuilder was null. All Connectors unavailable or overloaded?");
                    if (_objSyncLog != null) _objSyncLog.writeLine("If the problems isn't automatically resolved after a few tries, please contact our support team..");
                    
                    //cleanup the builder
                    if (_objSyncScriptBuilder != null) _objSyncScriptBuilder.cleanup();
                    
                    //OnsyncCompleted with cancelled result
                    onSyncCompleted((int)SyncResult.Cancelled, false, false, new Dictionary<string, FailedPathInfo>(), new List<ConflictInfo>());

                    // Reported after completion, so listeners have already been told about the
                    // cancelled result.
                    Singleton<ErrorReportManager>.Instance.Report(MacroCode.Message3200, "SyncScriptBuilder was null. All Connectors unavailable or overloaded?", null);
                    //stop this synclob/script
                    return;
                }

                // startProcess reads Exe, Args and EnvVars from the builder, so create is called
                // first.
                _objSyncScriptBuilder.create();

                startProcess();

                // The start time is reset at launch, so the summary duration measures from the
                // process start and not from construction.
                _dtmStartTime = DateTime.Now;
                onStarted();
            }
            catch (Exception e)
            {
                // If anything here throws after the process was started, this cancelled completion
                // is reported first. The later exit handler then finds the completion already
                // reported.
                if (_objSyncLog != null) _objSyncLog.writeLine("[" + DateTime.Now.ToString(DateTimeFormatter.GetShortDateLongTimeFormatFromCurrentWindowsUser()) + "] Exception occurred while building SyncScript or starting the Sync Process. \r\nPlease contact our support team if the problem persists.");
                if (_objSyncLog != null) _objSyncLog.writeLine(e.Message);
                if (_objSyncLog != null) _objSyncLog.writeLine(e.StackTrace);
                 onSyncCompleted((int)SyncResult.Cancelled, false, false, new Dictionary<string, FailedPathInfo>(), new List<ConflictInfo>());
                Singleton<ErrorReportManager>.Instance.Report(MacroCode.Message3200, "Exception occurred while building SyncScript or starting the Sync Process.", e);
            }
        }
        
        /// <summary>
        /// Creates and starts the sync process with redirected output. Both reader threads start
        /// only after the process, and objProcess_Exited is wired before Start so that no exit can
        /// be missed.
        /// </summary>
        private void startProcess()
        {
            _objProcess = new Process();

            var lStartInfo = new ProcessStartInfo(_objSyncScriptBuilder.Exe, _objSyncScriptBuilder.Args);

            foreach (KeyValuePair<String, String> lEnvVar in _objSyncScriptBuilder.EnvVars)
            {
                // The environment dictionary is prefilled with this process's variables, and
                // adding an existing key throws. Removing first, which does nothing for a missing
                // key, turns the add into an overwrite.
                lStartInfo.EnvironmentVariables.Remove(lEnvVar.Key);
                lStartInfo.EnvironmentVariables.Add(lEnvVar.Key, lEnvVar.Value);
            }

            // Shell execution must be off for the output redirection and the custom environment
            // variables to take effect.
            lStartInfo.UseShellExecute = false;
			lStartInfo.ErrorDialog = false; /* Suppress HAL by default */
            lStartInfo.CreateNoWindow = true;
            // Output is decoded as UTF-8, so non-ASCII file names in the handler lines keep their
            // characters.
            lStartInfo.StandardOutputEncoding = System.Text.Encoding.UTF8;
            lStartInfo.StandardErrorEncoding = System.Text.Encoding.UTF8;
            lStartInfo.RedirectStandardOutput = true;
            lStartInfo.RedirectStandardError = true;
            // The temp directory serves as the working directory, so the process does not run
            // relative to wherever this application was started.
            lStartInfo.WorkingDirectory = Path.GetTempPath();

            // Without EnableRaisingEvents the Exited handler is never called, and the job would
            // never complete on its own.
            _objProcess.EnableRaisingEvents = true;
            _objProcess.Exited += objProcess_Exited;
            _objProcess.StartInfo = lStartInfo;
            //start reading for stdOut and stdErr in two seperate threads
            int rand = new Random().Next(1, 9999);
            _thdStdErr = new Thread(readStdError);
            _thdStdErr.Name = "CMD_ERR-" + rand;
            // Background threads do not keep the application alive if it shuts down while the
            // process is still writing.
            _thdStdErr.IsBackground = true;

            _thdStdOut = new Thread(readStdOut);
            _thdStdOut.Name = "CMD_OUT-" + rand;
            _thdStdOut.IsBackground = true;

            try
            {
                // StandardOutput and StandardError are only available after Start, so the reader
                // threads are started after it.
                _objProcess.Start();
                _thdStdOut.Start();
                _thdStdErr.Start();

                try
                {
                    // Setting the priority fails, for example, once the process has already
                    // exited. Such a failure is ignored because priority does not affect the
                    // result.
                    _objProcess.PriorityClass = _objSyncSettings.Priority;
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                
                if (_objSyncLog != null) _objSyncLog.writeLine("Exception occurred at SyncJob.start()");
                if (_objSyncLog != null) _objSyncLog.writeLine(e.Message);
                if (_objSyncLog != null) _objSyncLog.writeLine(e.StackTrace);

                // If Start succeeded but a reader thread failed to start, the process keeps
                // running. Its Exited handler then finds the completion already reported.
                onSyncCompleted((int) SyncResult.Cancelled, false, false, new Dictionary<string, FailedPathInfo>(), new List<ConflictInfo>());
            }
        }

        /// <summary>
        /// Blocks the calling thread for up to 60 seconds. Setting _blnCancelled makes both readers
        /// stop at their next line and makes the exit handler report Cancelled whatever the exit
        /// code.
        /// </summary>
        public void cancel()
        {
            _blnCancelled = true;

            if (_objProcess != null && !_objProcess.HasExited)
            {
                _objProcess.CloseMainWindow();

                //ensure there is 60sec+ before killing the process (yes; could be 4 full synchs!)
                for (int i = 0; _objProcess != null && !_objProcess.HasExited && i < 60000; i += 250)
                {
                    // 240 waits of 250 ms give the 60000 ms limit. _objProcess is re-checked on
                    // each pass because the exit handler nulls it on another thread.
                    Thread.Sleep(250);
                }

                if (_objProcess != null && !_objProcess.HasExited)
                {
                    // After Kill the Exited event still fires, and its handler reports the
                    // cancelled completion.
                    _objProcess.Kill();
                    if (_objSyncLog != null) _objSyncLog.writeLine("Unison killed !!! soft kill needed more than 60 sec");
                }
            }
            else
            {
                // No running process means it was never started or has already exited. Calling the
                // exit handler directly reports the cancellation, and the guard in onSyncCompleted
                // drops it if the exit was already reported.
                objProcess_Exited(null, null);
            }
        }

        /// <summary>
        /// Reads lines until the stream ends, the job is cancelled or the exit handler has cleared
        /// _objProcess. Blank lines are skipped. Each other line is logged and handled on this
        /// thread, so the callback methods it triggers run here.
        /// </summary>
        private void readStdOut()
        {
            StreamReader lReader = null;

            try
            {
                lReader             = _objProcess.StandardOutput;
                string lLine     = string.Empty;
                lLine               = lReader.ReadLine();
                while (lLine != null && !_blnCancelled && _objProcess != null)
                {
                    if (lLine.Trim().Length > 0)
                    {
                        if (_objSyncLog != null) _objSyncLog.writeLine("STDOUT: [" + DateTime.Now.ToString(DateTimeFormatter.GetShortDateLongTimeFormatFromCurrentWindowsUser()) + "] " + lLine);
                        HandlerFactory.handle(lLine, this);                        
                    }
                    lLine = _objProcess.StandardOutput.ReadLine();
                }
            }
            catch (Exception e)
            {
                if (_objSyncLog != null) _objSyncLog.writeLine("Exception occurred while reading Stdout: " + e.Message + Environment.NewLine + e.StackTrace);
            }
            finally
            {
                // Closing the reader also closes the output pipe. The exit handler waits for this
                // thread to end before reading the exit code.
                if (lReader != null)
                {
                    lReader.Close();
                    lReader.Dispose();
                }
            }
        }

        /// <summary>
        /// Same loop as readStdOut for the error stream, which also drives the one-time collection
        /// of child processes.
        /// </summary>
        private void readStdError()
        {
            StreamReader lReader = null;
            try
            {
                lReader         = _objProcess.StandardError;
                string lLine =string.Empty;
                lLine           = lReader.ReadLine();
            
                while (lLine != null && !_blnCancelled && _objProcess != null)
                {
                    if (lLine.Trim().Length > 0)
                    {
                        if (_objSyncLog != null)_objSyncLog.writeLine("STDERR: [" + DateTime.Now.ToString(DateTimeFormatter.GetShortDateLongTimeFormatFromCurrentWindowsUser()) + "] " + lLine);
                        HandlerFactory.handle(lLine, this);
                    }
                    // After each stderr line, getChildProcesses is tried with the process id until
                    // it returns true. _bCollected then stops any further calls for this job.
                    lLine = lReader.ReadLine();

                    //reading from stream indicates that sync has started. l2p command has been executed.
                    //check whether some other command has been executed by l2p as well. ( for instance, if user has MS Onedrive client installed )
                    if (!_bCollected)
                        _bCollected = _objSyncScriptBuilder.getChildProcesses(_objProcess.Id);
                }
            }
            catch (Exception e)
            {
                if (_objSyncLog != null) _objSyncLog.writeLine("Exception occurred while reading StdErr: " + e.Message + Environment.NewLine + e.StackTrace);
            }
            finally
            {
                if (lReader != null)
                {
                    lReader.Close();
                    lReader.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when Exited fires, or directly from cancel with null
        /// arguments. It derives the result code from the process and always ends in
        /// onSyncCompleted.
        /// </summary>
        private void objProcess_Exited(object sender, EventArgs e)
        {
            int lResult = (int) SyncResult.Cancelled;

            try
            {
                if (_objProcess != null)
                {
                    // Detached so the handler does not run a second time for the same process.
                    _objProcess.Exited -= objProcess_Exited;
                }

                //wait until StdError and StdOut threads have exited
                while ((_thdStdErr != null && _thdStdErr.IsAlive) || (_thdStdOut != null && _thdStdOut.IsAlive))
                {
                    //ensure reading thread exited before closing the process
                    if (Thread.CurrentThread.Equals(_thdStdErr) || Thread.CurrentThread.Equals(_thdStdOut)) break;
                    // Polls every 50 ms until both readers end. Handlers on those threads fill the
                    // dictionaries and _blnSyncCompleted read below. The break avoids waiting on
                    // itself when this runs on a reader thread, for example through cancel called
                    // from a handler.
                    Thread.Sleep(50);
                }

                if (_objProcess != null)
                {
                    // ExitCode throws for a process that never started. The catch below then
                    // leaves lResult at Cancelled.
                    lResult = _objProcess.ExitCode;
                    // Exit code 1 stays 1 only when a handler called syncDidFinish; otherwise it
                    // becomes PendingSync. For example, exit 1 with no finish signal is reported
                    // as PendingSync.
                    if (lResult == 1 && !_blnSyncCompleted)
                    {
                        if (_objSyncLog != null)_objSyncLog.writeLine("Original synchonizer exitcode was 1, but not completed");
                        lResult = (int)SyncResult.PendingSync;
                    }
                    // Same component breakdown as in onSyncCompleted, but measured from the
                    // process's own start and exit times.
                    TimeSpan lSpan = _objProcess.ExitTime.Subtract(_objProcess.StartTime);
                    int lHours = lSpan.Hours;
                    lSpan = lSpan.Subtract(new TimeSpan(lHours, 0, 0));
                    int lMinutes = lSpan.Minutes;
                    lSpan = lSpan.Subtract(new TimeSpan(0, lMinutes, 0));
                    int lSeconds = lSpan.Seconds;
                    if (_objSyncLog != null) _objSyncLog.writeLine(string.Format("Sync completed after {0} Hours, {1} Minutes and {2} Seconds", lHours, lMinutes, lSeconds));
                    
                }

                // Clearing the field makes cancel and the reader loops see that no process is
                // running.
                _objProcess = null;
            }

            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(MacroCode.Message900, "Exception occurred while handling unison process exit.", ex);
            }
            //cleanup the scriptbuilder after stopping the unison process
            if (_objSyncScriptBuilder !=null) _objSyncScriptBuilder.cleanup();

            //COnstruct conflict list
            List<ConflictInfo> pConflicts = new List<ConflictInfo>();
            
            // Conflicts are copied into a new list, so the list handed to listeners is separate
            // from the job's dictionary.
            if (_dicConflicts.Values.Count>0)
            {
                
                pConflicts.AddRange(_dicConflicts.Values);
            }
            

            //onSyncCompleted event 

            if (_blnCancelled)
            {
                // A cancelled job still passes the failed paths, conflicts and reset flags
                // collected so far.
                onSyncCompleted((int) SyncResult.Cancelled, _blnArchiveRemovalRequired, _blnNewFullSyncRequired, _dicFailedPaths, pConflicts);
            }

            else
            {
                onSyncCompleted(lResult, _blnArchiveRemovalRequired, _blnNewFullSyncRequired, _dicFailedPaths, pConflicts);
            }
        }
        /// <summary>
        /// A conflict takes precedence over a failed path with the same key, and addFailedPath
        /// refuses keys already present as conflicts. A path therefore ends up in at most one of
        /// the two dictionaries.
        /// </summary>
        public void addConflictPath(string pFilename, string pLocalEvent, string pRemoteEvent)
        {
            
            if (_dicFailedPaths.ContainsKey(pFilename))
            {
                _dicFailedPaths.Remove(pFilename);
                
                if (_objSyncLog != null)
                    _objSyncLog.writeLine("--> Conflict was already added to faild paths, remove from failed paths [File:" + pFilename + "]");
                
            }
            if (_dicConflicts.ContainsKey(pFilename)) 
            { 
                // A repeat with the same two events is ignored and does not move _strLastConflict.
                // Different events replace the entry with a fresh one, which drops any size and
                // timestamp details set before.
                if ( _dicConflicts[pFilename].LocalEvent != pLocalEvent || _dicConflicts[pFilename].RemoteEvent != pRemoteEvent ) 
                {

                    ConflictInfo oConf = new ConflictInfo();
                    oConf.ConflictSignalled = true;
                    oConf.FileName = pFilename;
                    oConf.LocalEvent = pLocalEvent;
                    oConf.RemoteEvent = pRemoteEvent;
                    // ParseEvent is applied twice per side: first to the raw event text, then to
                    // that result, to fill the two derived fields.
                    oConf.LocalEventType = ConflictSyncProblem.ParseEvent(pLocalEvent);
                    oConf.RemoteEventType = ConflictSyncProblem.ParseEvent(pRemoteEvent);
                    oConf.LocalEventEnum =  ConflictSyncProblem.ParseEvent(oConf.LocalEventType);
                    oConf.RemoteEventEnum =  ConflictSyncProblem.ParseEvent(oConf.RemoteEventType);
                    _dicConflicts[pFilename] = oConf;

                    if (_objSyncLog != null)
                        _objSyncLog.writeLine("--> Updated conflict [File:" + pFilename + "][LocalEvent:" + pLocalEvent + "][RemoteEvent:" + pRemoteEvent + "]");

                    _strLastConflict = pFilename;

                }
            } 
            else
            {
                ConflictInfo oConf = new ConflictInfo();
                oConf.ConflictSignalled = true;
                oConf.FileName = pFilename;
                oConf.LocalEvent = pLocalEvent;
                oConf.RemoteEvent = pRemoteEvent;
                oConf.LocalEventType = ConflictSyncProblem.ParseEvent(pLocalEvent);
                oConf.RemoteEventType = ConflictSyncProblem.ParseEvent(pRemoteEvent);
                oConf.LocalEventEnum =  ConflictSyncProblem.ParseEvent(oConf.LocalEventType);
                oConf.RemoteEventEnum =  ConflictSyncProblem.ParseEvent(oConf.RemoteEventType);
                _dicConflicts.Add(pFilename, oConf);
                if (_objSyncLog != null)
                    _objSyncLog.writeLine("--> New conflict added [File:" + pFilename + "][LocalEvent:" + pLocalEvent + "][RemoteEvent:" + pRemoteEvent + "]");

                _strLastConflict = pFilename;
            }
        }

        /// <summary>
        /// Applies only to the conflict last added or changed, and only while it is still
        /// signalled. The handler sequence is therefore addConflictPath, then local details, then
        /// remote details.
        /// </summary>
        public void updateConflictWithLocalDetails(long pLocalSize, string pLocalDstamp)
        {
            if (_strLastConflict != null && _dicConflicts[_strLastConflict].ConflictSignalled)
            {
                _dicConflicts[_strLastConflict].LocalSize = pLocalSize;
                _dicConflicts[_strLastConflict].LocalDstamp = pLocalDstamp;
                if (_objSyncLog != null)
                    _objSyncLog.writeLine("--> Conflict updated [File:" + _strLastConflict + "][LocalSize:" + pLocalSize + "][LocalDstamp:" + pLocalDstamp + "]");
                
                // remote folder is deleted
                if (_dicConflicts[_strLastConflict].RemoteEvent.Equals("deleted"))
                {
                    // When the remote side was deleted, no remote details are waited for, so the
                    // conflict stops taking updates after the local ones.
                    _dicConflicts[_strLastConflict].ConflictSignalled = false;
                }
                
            }
        }

        public void updateConflictWithRemoteDetails(long pRemoteSize, string pRemoteDstamp)
        {
            if (_strLastConflict != null && _dicConflicts[_strLastConflict].ConflictSignalled)
            {
                // Clearing the flag first makes any later detail line for this conflict a no-op
                // until addConflictPath names a new one.
                _dicConflicts[_strLastConflict].ConflictSignalled = false;
                _dicConflicts[_strLastConflict].RemoteSize = pRemoteSize;
                _dicConflicts[_strLastConflict].RemoteDstamp = pRemoteDstamp;
                if (_objSyncLog != null)
                    _objSyncLog.writeLine("--> Conflict updated [File:" + _strLastConflict + "][RemoteSize:" + pRemoteSize + "][RemoteDstamp:" + pRemoteDstamp + "]");
            }
        }

        /// <summary>
        /// Turns a path reported by the process into a path relative to the workspace, then records
        /// it unless it is ignored or already known. For example, with LocalFolder "C:\ws",
        /// "C:\ws/docs/a.txt" becomes "/docs/a.txt" and then "docs/a.txt". Origin is Remote only
        /// when the path starts with RemotePath.
        /// </summary>
        public void addFailedPath(string pFilename, SyncError pErrorType)
        {
            String lRelativePath = pFilename;
            PathOrigin origin = PathOrigin.Local;
            if (lRelativePath.StartsWith(SyncInfo.LocalFolder))
            {
                lRelativePath = lRelativePath.Replace(SyncInfo.LocalFolder,string.Empty );               
            }
            else if (lRelativePath.StartsWith(SyncInfo.RemotePath))
            {
                lRelativePath = lRelativePath.Replace(SyncInfo.RemotePath, string.Empty);
                origin = PathOrigin.Remote;
            }
            else if (lRelativePath.Replace("\\", "/").StartsWith(SyncInfo.LocalFolder.Replace("\\", "/"))) //edge cases where "/" are still in the local path
            {
                lRelativePath = lRelativePath.Replace("\\", "/").Replace(SyncInfo.LocalFolder.Replace("\\","/"), string.Empty);
            }
            else
            {
                try
                {
                    // Last resort: keeps the text after the first occurrence of RemotePath. If
                    // RemotePath is not found, the path is kept unchanged.
                    int remotePathIndex = lRelativePath.IndexOf(SyncInfo.RemotePath);
                    if (remotePathIndex >= 0)
                    {
                        lRelativePath = lRelativePath.Substring(remotePathIndex + SyncInfo.RemotePath.Length);
                    }
                }
                catch (Exception e)
                {
                    if (_objSyncLog != null) _objSyncLog.writeLine("Failed to strip the RemoteFolder off of the failed path:");
                    if (_objSyncLog != null) _objSyncLog.writeLine(e.Message);
                    if (_objSyncLog != null) _objSyncLog.writeLine(e.StackTrace);
                }
            }
                
            // Removes a single leading slash; a lone "/" is left as it is.
            if (!string.IsNullOrEmpty(lRelativePath) && lRelativePath.Length > 1 && lRelativePath.StartsWith("/"))
            {
                lRelativePath = lRelativePath.Substring(1);
            }
            // The ignore filter comes from the replica found through the workspace name, while the
            // path and events below come from the replica cached in the constructor.
            Sync.Replica.ILocalReplica lReplica = ReplicaManager.Get(Workspace.Name);

            if (! string.IsNullOrEmpty(lRelativePath) 
                && ( null!=lReplica ) )
            {
                // The path is recorded only when the ignore filter returns it in Processing mode;
                // paths the filter drops are not recorded at all.
                if (lReplica.IgnoreFilter.Filter(new List<string>() {lRelativePath}, FilterMode.Processing).Count() > 0)
                {                

                    try
                    {
                        
                        if (_dicFailedPaths.ContainsKey(lRelativePath))
                        {
                            if (_objSyncLog != null)
                                _objSyncLog.writeLine("--> Failed Path not added : was already added [File:" + lRelativePath + "]");

                            // A known path keeps its first entry. Its error type changes only to a
                            // different type that is not FailedToWriteDatabase, so that error
                            // never overwrites an earlier one.
                            if (pErrorType != SyncError.FailedToWriteDatabase && pErrorType != _dicFailedPaths[lRelativePath].SyncError)
                            {
                                _dicFailedPaths[lRelativePath].SyncError = pErrorType;
                               
                                if (_objSyncLog != null)
                                    _objSyncLog.writeLine("--> Failed Path Error Type Changed: [File:" + lRelativePath + "][SyncError:" + pErrorType + "]");
                            }
                        }
                        else if (_dicConflicts.ContainsKey(lRelativePath))
                        {
                            if (_objSyncLog != null)
                                _objSyncLog.writeLine("--> Failed Path not added : was already added as a Conflict [File:" + lRelativePath + "]");
                        }
                        else
                        {
                            // The node type defaults to File and is taken from the first replica
                            // event for the path, if there is one.
                            IO.NodeType lEventNodeType = IO.NodeType.File;
                            IO.Path.IPath lPath = _localReplica.PathFactory.CreateFromRelativePath(lRelativePath);

                            List<Event> lEvents = _localReplica.ReplicaEvents.GetAllByPathKey(lPath.Key);
                            if (lEvents.Any())
                            {
                                lEventNodeType = lEvents.First().GetNodeType();
                            }


                            FailedPathInfo lFailedPathInfo = new FailedPathInfo(lPath, lEventNodeType, pErrorType, origin);

                            _dicFailedPaths[lRelativePath] = lFailedPathInfo;

                            if (_objSyncLog != null)
                                _objSyncLog.writeLine("--> Failed Path added [File:" + lRelativePath + "][SyncError:" + pErrorType + "]");
                        }


                    }
                    catch (Exception e)
                    {
                        // A failure while recording the path schedules a full sync, so the change
                        // is not lost even without a failed-path entry.
                        Singleton<ErrorReportManager>.Instance.Report(MacroCode.Message900, String.Format("Failed to add failed path [File: '{0}']. Scheduling fullsync to be sure.", lRelativePath), e);
                        if (_objSyncLog != null) _objSyncLog.writeLine("--> Failed to add/update FailedPath.");
                        requestNewFullSync();
                    }
                }
            }
        }

        /// <summary>
        /// The local folder prefix is removed here already, so addFailedPath receives the remaining
        /// text and records it as RemotePathToLong.
        /// </summary>
        public void addRemotePathToLong(string pFilename)
        {
            
            addFailedPath(pFilename.Replace(SyncInfo.LocalFolder, ""), SyncError.RemotePathToLong);
        }
        
        /// <summary>
        /// Archive removal also implies a new full sync. Only the first call logs; both flags are
        /// passed on at completion.
        /// </summary>
        public void requestArchiveRemoval()
        {
            if (!_blnArchiveRemovalRequired)
            {
                _blnArchiveRemovalRequired = true;
                if (_objSyncLog != null) _objSyncLog.writeLine("--> Archives will be removed at the end of the Sync");
                requestNewFullSync();
            }
        }

        /// <summary>
        /// Only the first call sets the flag and logs; later calls do nothing.
        /// </summary>
        public void requestNewFullSync()
        {
            if (!_blnNewFullSyncRequired)
            {
                _blnNewFullSyncRequired = true;
                if (_objSyncLog != null) _objSyncLog.writeLine("--> A new full sync will be scheduled");
            }
        }
        
        /// <summary>
        /// Raised only when there is a subscriber and either the value or the time text changed.
        /// _lProgress starts at -1, so the first real report always passes. Without subscribers the
        /// stored values are not updated.
        /// </summary>
        public void onProgress(int pProgress, string pTimeLeft)
        {
            if (progress != null)
            {
                if (pProgress != _lProgress || pTimeLeft != _strTimeLeft)
                {
                    _lProgress = pProgress;
                    _strTimeLeft = pTimeLeft;
                    progress(this, new ProgressEventArgs(pProgress, pTimeLeft));
                }
            }
        }

        public void onNoConnection()
        {
            if (noConnection != null) noConnection(this, new EventArgs());
        }

        public void onQuotaExceeded()
        {
            if (quotaExceeded != null) quotaExceeded(this, new EventArgs());
        }

        public void onSuccessfulConnection()
        {
            if (successfulConnection != null) successfulConnection(this, new EventArgs());
        }

        public void onNoAccess()
        {
            if (noAccess != null) noAccess(this, new EventArgs());
        }

        public void onError(ErrorCode pCode)
        {
            if (error != null)
            {
                error(this, new ErrorEventArgs(pCode));
            }
        }

        /// <summary>
        /// Only logs the error, with both the numeric and the named form of the code; no event is
        /// raised.
        /// </summary>
        public void onErrorReport(LogCode pCode, String pMessage)
        {
            if (_objSyncLog!=null) _objSyncLog.writeLine(String.Format("Error {0} reported: {1} \n{2}", (int)pCode, pCode, pMessage)); 
        }

        /// <summary>
        /// BeginType.End is routed to endPath; every other begin type raises beginPath.
        /// </summary>
        public void BeginFile(string filename, BeginType beginType)
        {
            switch (beginType)
            {
                case BeginType.End: EndSyncPath(filename); break;
                default: BeginSyncPath(filename); break;
            }

        }

        public void EndFile(string filename)
        {
            EndSyncPath(filename);
        }

        private void BeginSyncPath(string filename)
        {
            beginPath?.Invoke(this, filename);
        }

        private void EndSyncPath(string filename)
        {
            endPath?.Invoke(this, filename);
        }

        /// <summary>
        /// Turns off FastCheck on the workspace found by name at the time of the call.
        /// </summary>
        public void RequestNoFastCheckSync()
        {
            Workspace.FastCheck = false;
        }

        /// <summary>
        /// Read by the exit handler to decide whether exit code 1 stays 1.
        /// </summary>
        public void syncDidFinish()
        {
            _blnSyncCompleted = true;
        }

        #endregion methods

        #region properties
        public ISyncInfo SyncInfo
        {
            get
            {
                return _objSyncInfo;
            }
        }

        public bool Busy
        {
            get { return _blnBusy; }
        }

        /// <summary>
        /// Looked up by name on every access and may be null, which onFinished checks for.
        /// </summary>
        public Workspace Workspace
        {
            get
            {
                return WorkspaceFactory.getInstance().getByName(SyncInfo.Name);
            }
        }
        #endregion properties

        #region variables

        private readonly ISyncSettings _objSyncSettings;
        /// <summary>
        /// Set by startProcess and cleared by the exit handler; read by cancel and by the reader
        /// threads.
        /// </summary>
        private Process _objProcess;
        private bool _blnCancelled;
        private Thread _thdStdOut;
        private Thread _thdStdErr;

        /// <summary>
        /// Initialized at construction, so completions reported before launch measure from then.
        /// </summary>
        private DateTime _dtmStartTime = DateTime.Now;
        private SyncLog _objSyncLog;
        private ISyncScriptBuilder _objSyncScriptBuilder;

        private readonly bool _syncDidFinish;
        private IClientLocalReplica _localReplica;
        /// <summary>
        /// -1 ensures the first progress report differs from the stored value.
        /// </summary>
        private int _lProgress = -1;
        private String _strTimeLeft = "";
        private readonly ISyncInfo _objSyncInfo;
        /// <summary>
        /// Keyed by the file name exactly as passed to addConflictPath.
        /// </summary>
        private Dictionary<String, ConflictInfo> _dicConflicts = new Dictionary<string, ConflictInfo>();
        /// <summary>
        /// Keyed by the relative path computed in addFailedPath.
        /// </summary>
        private Dictionary<String, FailedPathInfo> _dicFailedPaths = new Dictionary<String, FailedPathInfo>();
        private bool _blnSyncCompleted;
        private bool _blnBusy;
        private bool _bCollected;
        private bool _blnNewFullSyncRequired;
        private bool _blnArchiveRemovalRequired;
        /// <summary>
        /// 0 until the first completion. Interlocked.Exchange sets it to 1, so only one caller
        /// reports.
        /// </summary>
        private int _iCompletionReported;
        /// <summary>
        /// Target of the local and remote detail updates; null until the first conflict is
        /// recorded.
        /// </summary>
        private String _strLastConflict;
        
        #endregion variables
    }
}
