/*
 * Keeps at most one System.Timers.Timer per Workspace in a static dictionary. Each timer's
 * interval comes from the workspace replica's AutoSyncInterval, given in minutes. CreateSyncTimer
 * returns an existing timer or creates and starts a new one. The two lookups map in either
 * direction, and StopTimer stops, disposes and forgets a timer. No Elapsed handler is attached
 * here.
 */
using ErrorHandling;
using Logging;
using System;
using System.Collections.Generic;
using System.Timers;

namespace BelnoZo.Business
{
    public class SyncTimerManager
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(SyncTimerManager));

        /// <summary>
        /// Keyed by Workspace equality. Only timers that were successfully created are stored.
        /// </summary>
        private static Dictionary<Workspace, Timer> _dicTimers = new Dictionary<Workspace, Timer>();

        private static ILocalReplicaFactory LocalReplicaFactory
        {
            get
            {
                return BelnoZo.Business.LocalReplicaFactory.getInstance();
            }
        }

        public static Timer CreateSyncTimer(Workspace pWorkspace)
        {
            try
            {
                // An existing timer is returned unchanged, so a later change to AutoSyncInterval
                // does not reach it.
                if (_dicTimers.ContainsKey(pWorkspace) && _dicTimers[pWorkspace] != null)
                {
                    return _dicTimers[pWorkspace];
                }
                else
                {
                    // When no replica is found for the workspace, no timer is created and the
                    // method returns null.
                    LocalReplica replica = LocalReplicaFactory.getByWorkspace(pWorkspace);

                    if (replica != null)
                    {
                        Timer t = new Timer();

                        log.Info("Starting timer for workspace " + pWorkspace.Label + " [wakeup interval = " + replica.AutoSyncInterval + " min]");
                        // Converts minutes to milliseconds, so 5 becomes 60 * 1000 * 5 = 300000.
                        // An interval of 0 makes the Timer setter throw ArgumentException, which
                        // the catch below reports, and the method returns null.
                        t.Interval = 60 * 1000 * replica.AutoSyncInterval;
                        _dicTimers[pWorkspace] = t;
                        t.Start();
                        return t;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.CONFIGURATION_ERROR, "An exception occurred at createSyncTimer(). Probably still mounting while workspace was closed.", ex);
            }

            return null;
        }

        /// <summary>
        /// Finds the workspace by a linear scan that compares each stored timer with Equals.
        /// Returns null when no stored timer matches.
        /// </summary>
        public static Workspace GetWorkspaceByTimer(Timer pTimer)
        {
            foreach (Workspace key in _dicTimers.Keys)
            {
                if (_dicTimers[key].Equals(pTimer))
                {
                    return key;
                }
            }

            return null;
        }

        public static Timer GetTimerByWorkspace(Workspace pWorkspace)
        {
            if (_dicTimers.ContainsKey(pWorkspace))
            {
                return _dicTimers[pWorkspace];
            }

            return null;
        }

        /// <summary>
        /// Logs the stop even when the workspace has no timer. An unknown workspace is otherwise
        /// ignored.
        /// </summary>
        public static void StopTimer(Workspace pWorkspace)
        {
            log.Info("Stopping timer for workspace " + pWorkspace.Label);

            if (_dicTimers.ContainsKey(pWorkspace))
            {
                Timer t = _dicTimers[pWorkspace];
                if (t != null)
                {
                    t.Stop();
                    t.Dispose();
                }
                _dicTimers.Remove(pWorkspace);
            }
        }
    }
}
