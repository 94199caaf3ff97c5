/*
 * Tracks free space on the physical disks behind a list of named records and raises
 * LocalDiskSpaceChanged when a disk crosses the configured percentage in either direction. Check
 * does the work on a thread-pool task. It stops the one-shot timer, measures each distinct disk
 * once, flips the records whose stored flag differs from the new result and raises one event per
 * changed disk. While a record is over the threshold, its replica watcher's PathsChanged also
 * triggers Check. Check rearms the timer while records remain, and StopMonitoring stops it once
 * the list is empty.
 */
namespace IO.filesystem.Monitor
{
    using IO.filesystem.Watcher;
    using IO.Filesystem;
    using Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Timers;

    public abstract class LocalDiskSpaceMonitor : ILocalDiskSpaceMonitor
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(LocalDiskSpaceMonitor));

        /// <summary>
        /// AutoReset is false, so each tick runs Check once and only Check rearms it; the next
        /// period therefore counts from the end of a check.
        /// </summary>
        private Timer checkTimer;
        /// <summary>
        /// A struct, so assignment copies it; it is read on every comparison and every timer
        /// restart.
        /// </summary>
        private LocalDiskSpaceSettings settings;
        protected IFilesystemInfo filesystemInfo;
       
        /// <summary>
        /// Occurs when [local disk space changed].
        /// </summary>
        public event EventHandler<LocalDiskSpaceChangedEventArgs> LocalDiskSpaceChanged;

        /// <summary>
        /// Protected so derived classes can reach it; Check locks on this list while it scans.
        /// </summary>
        protected List<DiskspaceMonitorObjects> diskMonitorObjects = new List<DiskspaceMonitorObjects>();

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalDiskSpaceMonitor"/> class.
        /// </summary>
        /// <param name="filesystemInfo">The filesystem information.</param>
        /// <param name="settings">The settings.</param>
        public LocalDiskSpaceMonitor(IFilesystemInfo filesystemInfo, LocalDiskSpaceSettings settings)
        {            
            this.filesystemInfo = filesystemInfo;
            this.settings = settings;

            // The timer is only created here; it first starts when Check finishes with at least
            // one record present.
            TimerSetup();          
        }

        private void TimerSetup()
        {
            checkTimer = new Timer();
            checkTimer.Elapsed += OnDelayElapsed;
            checkTimer.AutoReset = false;
        }

        /// <summary>
        /// Starts the timer.
        /// </summary>
        private void StartTimer()
        {
            // Minutes to milliseconds, e.g. 5 minutes gives 5 * 60 * 1000 = 300000.
            checkTimer.Interval = settings.ElapesInMinutes * 60 * 1000;
            checkTimer.Start();
        }
             

        /// <summary>
        /// Starts the monitoring.
        /// </summary>
        public abstract void StartMonitoring(string name, string dataPath, IFilesystemWatcher filesystemWatcher);

        /// <summary>
        /// Stops the monitoring.
        /// </summary>
        public void StopMonitoring(string name)
        {
            try
            {
                // Ordinal, case-sensitive match; only the first record with that name is removed.
                var objToRemove = diskMonitorObjects.FirstOrDefault(o => o.Name.Equals(name));

                if (objToRemove != null)
                {
                    // Detaches the handler Check adds while the threshold is reached, so the
                    // removed record's watcher no longer triggers checks.
                    objToRemove.ReplicaWatcher.PathsChanged -= OnReplicaWatcherFilesChanged;

                    diskMonitorObjects.Remove(objToRemove);
                }
            }
            catch
            {             
                
            }
            finally
            {
                // Runs even if removal threw, so the timer stops as soon as no records remain.
                if (checkTimer.Enabled && diskMonitorObjects.Count < 1)
                {
                    checkTimer.Stop();
                }                                   
            }
        }

        /// <summary>
        /// Collects the records on this disk whose stored flag differs from the new result. The
        /// expression parses as (!flag) == reached, so with reached true it picks records still
        /// marked false. Null records are skipped.
        /// </summary>
        private bool MonitoredObjectsContainsResult(string disk, bool thresholdReached, List<DiskspaceMonitorObjects> objectsToChange)
        {            
            objectsToChange.AddRange(diskMonitorObjects.Where(o => o != null && o.PhysicalDiskPath.Equals(disk) && !o.LocalDiskSpaceThresholdReached == thresholdReached));

            return objectsToChange.Count > 0;
        }

        /// <summary>
        /// Determines whether the threshold is reached for the specified name.
        /// </summary>
        /// <returns></returns>
        public bool IsThresholdReached(string name)
        {
            // Unknown names give false; with duplicate names the first record's flag wins.
            if (diskMonitorObjects.Any(o => o != null && o.Name.Equals(name)))
            {
                var monObject = diskMonitorObjects.First(o => o != null && o.Name.Equals(name));

                if (monObject != null)
                {
                    return monObject.LocalDiskSpaceThresholdReached;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks this instance.
        /// </summary>
        public void Check()
        {
            // Runs on the thread pool, so the timer and watcher handlers that call it return at
            // once.
            Task.Run(() =>
            {
                if (checkTimer.Enabled)
                {
                    checkTimer.Stop();
                }

                try
                {
                    lock (diskMonitorObjects)
                    {
                        foreach (var disk in diskMonitorObjects.Select(o => o.PhysicalDiskPath).Distinct())
                        {                         
                            var objectsToChange = new List<DiskspaceMonitorObjects>();

                            // Reached when free space is at or below the threshold: with a
                            // threshold of 10, 8% or 10% free gives true and 11% gives false.
                            var resultReached = settings.LocalDiskSpaceThresholdPercentage >= filesystemInfo.GetAvailableSpacePercentage(disk);

                            var changeResult = MonitoredObjectsContainsResult(disk, resultReached, objectsToChange);
                         
                            // Only records whose flag changes are touched, so a disk that stays
                            // full or stays free logs nothing and raises no event.
                            if (resultReached && changeResult)
                            {
                                log.Info($"Disk {disk} has {filesystemInfo.GetAvailableSpacePercentage(disk)}% space left and contains {objectsToChange.Count} vaults that needs to be disconected.");

                                foreach (var obj in objectsToChange)
                                {
                                    obj.LocalDiskSpaceThresholdReached = true;
                                    // While full, any change the record's watcher reports triggers
                                    // an immediate Check instead of waiting for the timer.
                                    obj.ReplicaWatcher.PathsChanged += OnReplicaWatcherFilesChanged;
                                }
                            }
                            else if (!resultReached && changeResult)
                            {
                                log.Info($"Disk {disk} has again sufficiant space left and contains {objectsToChange.Count} vaults that needs to be conected.");

                               
                                foreach (var obj in objectsToChange)
                                {
                                    obj.LocalDiskSpaceThresholdReached = false;
                                    // Once space recovers, the per-change rechecks stop and only
                                    // the timer keeps polling.
                                    obj.ReplicaWatcher.PathsChanged -= OnReplicaWatcherFilesChanged;
                                }
                            }

                            if (changeResult && LocalDiskSpaceChanged != null)
                            {
                                try
                                {
                                    // Every collected record now carries the same new flag, so the
                                    // first one's value speaks for the disk; handler exceptions
                                    // are swallowed so the remaining disks are still processed.
                                    LocalDiskSpaceChanged(this, new LocalDiskSpaceChangedEventArgs(objectsToChange.Select(o => o.Name).ToList(), objectsToChange.First().LocalDiskSpaceThresholdReached, disk));
                                }
                                catch
                                {

                                }
                            }
                        }                        
                    }
                }
                catch (Exception ex)
                {
                    // An error here ends the scan of the remaining disks, but the timer is still
                    // rearmed below.
                    log.Error(ex);
                }

                // With no records left, polling stops until Check is called again.
                if (diskMonitorObjects.Count > 0)
                {
                    StartTimer();
                }
            });
        }

        private void OnDelayElapsed(object sender, ElapsedEventArgs e)
        {            
            Check();            
        }

        /// <summary>
        /// Called when [actual created files].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FSChangeEventArgs"/> instance containing the event data.</param>
        private void OnReplicaWatcherFilesChanged(object sender, FSChangeEventArgs e)
        {
            Check();
        }

        public void UpdateSettings(LocalDiskSpaceSettings settings)
        {
            // Takes effect on the next comparison and the next timer restart; an interval already
            // running keeps its old length.
            this.settings = settings;
        }
    }
}
