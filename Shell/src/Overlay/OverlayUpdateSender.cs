/*
 * Collects refresh requests for single paths and mount points and sends them to the shell in
 * batches. A repeating 3000 ms timer calls Flush, which works on the thread pool. A pending global
 * refresh replaces queued path refreshes. Mount points are refreshed one by one on OSX, while on
 * other platforms any queued mount point triggers a single overlay restart. The timer is stopped
 * while a batch runs and restarted afterwards, even when the batch throws, because its exceptions
 * are swallowed.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using DaldeNor;
using static Utilities.SendMessage;
using static Utilities.ShellExtensionsControl;

namespace Shell.Overlay
{
    internal class OverlayUpdateSender
    {
        protected static readonly Logging.ILog Log = Logging.LogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool _globalRefresh;
        private object LOCK = new object();
        private System.Timers.Timer _objTimer;
        private ConcurrentStack<string> _lstPaths = new ConcurrentStack<string>();
        private ConcurrentStack<string> _lstDrives = new ConcurrentStack<string>();

        public OverlayUpdateSender()
        {
            _objTimer = new System.Timers.Timer
            {
                Interval = 3000,
                AutoReset = true,
                Enabled = true
            };
            _objTimer.Elapsed += _objTimer_Elapsed;
            _objTimer.Start();
        }

        private void _objTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Flush();
        }

        /// <summary>
        /// Duplicate paths are skipped with a linear scan of the stack. While a global refresh is
        /// pending, single paths are dropped because that refresh covers them.
        /// </summary>
        public void UpdatePath(string pPath)
        {
            if (_globalRefresh)
                return;
            if (!_lstPaths.Contains(pPath))
                _lstPaths.Push(pPath);
        }

        public void UpdateMountPoint(string pMountPoint)
        {
            if (!_lstDrives.Contains(pMountPoint))
                _lstDrives.Push(pMountPoint);
        }

        /// <summary>
        /// Restarting the timer gives a full 3 seconds before the next flush. Queued paths are
        /// discarded, but queued mount points are kept.
        /// </summary>
        public void GlobalRefresh()
        {
            ResetTimer();
            _globalRefresh = true;
            _lstPaths.Clear();
        }

        private void ResetTimer()
        {
            _objTimer.Stop();
            _objTimer.Start();
        }

        public void Flush()
        {
            Task.Run(() =>
            {
                if (!_globalRefresh && _lstDrives.IsEmpty && _lstPaths.IsEmpty)
                    return;

                // On OSX a global refresh replaces everything else, so both queues are cleared and
                // the timer is left running.
                if (_globalRefresh && DaldeNor.CurrentEnvironment.Platform == OSPlatform.OSX)
                {
                    RefreshExplorer();
                    _globalRefresh = false;
                    _lstDrives.Clear();
                    _lstPaths.Clear();
                    return;
                }

                // Stopping the timer keeps further Elapsed calls from starting new flushes during
                // this batch. The lock only orders the Stop and Start calls.
                lock (LOCK)
                    _objTimer.Stop();
                try
                {
                    if (_globalRefresh)
                    {
                        _globalRefresh = false;
                        RefreshExplorer();
                    }
                    if (DaldeNor.CurrentEnvironment.Platform == OSPlatform.OSX)
                    {
                        foreach (var drive in _lstDrives)
                        {
                            RefreshExplorerDrivers(drive);
                        }
                        _lstDrives.Clear();
                    }
                    else if (_lstDrives.Count > 0)
                    {
                        // Outside OSX, mount points are not refreshed one by one. Any number of
                        // them causes one RestartOverlay.
                        _lstDrives.Clear();
                        RestartOverlay();
                    }
                    foreach (var path in _lstPaths)
                    {
                        RefreshExplorer(path);
                    }
                    _lstPaths.Clear();
                }
                catch
                {
                }
                lock (LOCK)
                    _objTimer.Start();
            });
        }
    }
}
