using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

using log4net;

using BelnoZo.Business.ReplicaWatcher;

using Utilities;
using Utilities.Threading;

namespace BelnoZo.Business {
	/// <summary>
	/// Carries the workspaces on one disk whose threshold state just flipped, the new state and the
	/// disk as RootPath.
	/// </summary>
	public class LocalDiskSpaceChangedEventArgs : EventArgs {
		/// <summary>
		/// List of Workspaces that were affected
		/// </summary>
		public List<string> AffectedWorkspaces { get; set; }

		/// <summary>
		/// indicates whether the threshold was exceeded
		/// <c>true</c> if threshold is exceeded 
		/// <c>false</c> when threshold is resetted
		/// </summary>
		public Boolean ThresholdReached { get; set; }

		public string RootPath { get; set; }

		public LocalDiskSpaceChangedEventArgs(List<string> pAffectedWorkspaces, bool pThresholdReached, string pRootPath) {
			AffectedWorkspaces = pAffectedWorkspaces;
			ThresholdReached = pThresholdReached;
			RootPath = pRootPath;
		}
	}

	/// <summary>
	/// Keeps a low/recovered flag per monitored replica and raises LocalDiskSpaceChanged only for
	/// replicas whose flag changes.
	/// </summary>
	public class LocalDiskSpaceMonitor : ILocalDiskSpaceMonitor {
		private static readonly ILog log = LogManager.GetLogger(typeof (LocalDiskSpaceMonitor));
		private static LocalDiskSpaceMonitor _instance;

		/// <summary>
		/// list of all objects that were reported to the monitor
		/// </summary>
		private List<MonitoredObject> _lstMonitoredObjects;

		/// <summary>
		/// Timer which is used to delay the activity after the last event
		/// </summary>
		private System.Timers.Timer _objCheckDelay;

		/// <summary>
		/// is called when the Remaining Local Disk Space is changed.
		/// </summary>
		public event EventHandler<LocalDiskSpaceChangedEventArgs> LocalDiskSpaceChanged;

		public static LocalDiskSpaceMonitor Instance {
			get {
				if (_instance == null) {
					_instance = new LocalDiskSpaceMonitor();
				}

				return _instance;
			}
		}

		protected LocalDiskSpaceMonitor() {
			_lstMonitoredObjects = new List<MonitoredObject>();
			timerSetup();
		}

		/// <summary>
		/// sets delay timer for monitor refreshes
		/// </summary>
		private void timerSetup() {
			_objCheckDelay = new System.Timers.Timer();
			_objCheckDelay.Elapsed += _objCheckDelay_Elapsed;
			// One-shot: check() restarts the timer itself at the end, so checks never overlap
			// through the timer.
			_objCheckDelay.AutoReset = false; // lets not get an event all the time
		}

		/// <summary>
		/// starts the timer
		/// </summary>
		private void startTimer() {
			// Settings.LocalDiskSpaceTimer is in minutes; for example 5 gives 5 * 60 * 1000 =
			// 300000 ms.
			_objCheckDelay.Interval = Settings.LocalDiskSpaceTimer * 60 * 1000; // in minutes * seconds * milliseconds
			_objCheckDelay.Start();
		}

		/// <summary>
		/// returns all monitored objects on a given disk with the oposite result of the monitor
		/// </summary>
		/// <param name="disk">the name of the disk which should be matched</param>
		/// <param name="pThresholdReached">the current state</param>
		/// <param name="objectsToChange">the changed objects</param>
		/// <returns><c>true</c>if change needed, <c>false</c> if not</returns>
		private bool monitoredObjectsContainsResult(string disk, bool pThresholdReached, List<MonitoredObject> objectsToChange) {
			// Picks only objects on this disk whose stored flag differs from the current result,
			// so an unchanged state reports nothing.
			objectsToChange.AddRange(_lstMonitoredObjects.Where(o => o.Disk.Equals(disk) && !(o.LocalDiskSpaceThresholdReached.Equals(pThresholdReached))));
			return objectsToChange.Count > 0;
		}

		/// <summary>
		/// adds a new <see cref="LocalReplica"/> to the list of monitored objects and refreshes the monitor
		/// </summary>
		/// <param name="pName">the name of the <see cref="LocalReplica"/></param>
		/// <param name="pPath">the path of the <see cref="LocalReplica"/></param>
		public void startMonitoring(string pName, string pPath) {
			try {
				if (CurrentEnvironment.Platform == OSPlatform._Windows) {
					// A new DriveInfo is never null; this branch only differs in that the
					// constructor throws for an invalid path, which the empty catch swallows.
					if (new System.IO.DriveInfo(pPath) != null) {
						_lstMonitoredObjects.Add(new MonitoredObject() {
							Name = pName, Path = pPath, Disk = FileSystem.getDrive(pPath), LocalDiskSpaceThresholdReached = false, ReplicaWatcher = ReplicaWatcherFactory.getByWorkspace(pName)
						});
					}
				} else {
					_lstMonitoredObjects.Add(new MonitoredObject() {
						Name = pName, Path = pPath, Disk = FileSystem.getDrive(pPath), LocalDiskSpaceThresholdReached = false, ReplicaWatcher = ReplicaWatcherFactory.getByWorkspace(pName)
					});
				}
				
				// New objects start as not reached, so the first check reports them if the disk is
				// already low.
				check();
			} catch {}
		}

		/// <summary>
		/// removes an existing <see cref="MonitoredObject"/> from the monitor list and refreshes the monitor
		/// </summary>
		/// <param name="pName">the name of the <see cref="MonitoredObject"/></param>
		public void stopMonitoring(string pName) {
			try {
				MonitoredObject objMonitoredObject = _lstMonitoredObjects.FirstOrDefault(o => o.Name.Equals(pName));

				if (objMonitoredObject != null) {
					objMonitoredObject.ReplicaWatcher.filesChanged -= ReplicaWatcher_filesChanged;
					_lstMonitoredObjects.Remove(objMonitoredObject);
				}
			} catch {} finally {
				// rebuild timer
				if (_objCheckDelay.Enabled && _lstMonitoredObjects.Count < 1) {
					_objCheckDelay.Stop();
				}
			}
		}

		/// <summary>
		/// indicates whether the <see cref="MonitoredObject"/> has reached it's local disk threshold
		/// </summary>
		/// <param name="pName">the name of the <see cref="MonitoredObject"/></param>
		/// <returns><c>true</c> if threshold was reached, <c>false</c> if not</returns>
		public bool isThresholdReached(string pName) {
			// An unknown name reports false.
			return _lstMonitoredObjects.Any(o => o.Name.Equals(pName)) ? _lstMonitoredObjects.First(o => o.Name.Equals(pName)).LocalDiskSpaceThresholdReached : false;
		}

		/// <summary>
		/// starts the check for all monitored objects grouped by their disks
		/// </summary>
		/// <remarks>
		/// also restarts the timer when monitored objects are present
		/// </remarks>
		public void check() {
			TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.MainSwitcher);
			// The check always runs on the main switcher thread; calls from the timer or a watcher
			// are re-queued there.
			if (switcher.SwitchRequired) {
				switcher.runAsync(check);
				return;
			}

			if (_objCheckDelay.Enabled) {
				_objCheckDelay.Stop();
			}

			try {
				foreach (string disk in _lstMonitoredObjects.Select(o => o.Disk).Distinct()) {
					List<MonitoredObject> lstObjectsToChange = new List<MonitoredObject>();

					// The threshold counts as reached when available space is at or below the
					// configured percentage, for example 10 against 8% free.
					bool ThresholdReached = Settings.LocalDiskSpaceThresholdPercentage >= FileSystem.getAvailableSpacePercentage(disk);
					bool monitoredObjectsContainsResult = this.monitoredObjectsContainsResult(disk, ThresholdReached, lstObjectsToChange);

					if (ThresholdReached && monitoredObjectsContainsResult) {
						log.InfoFormat("Disk {0} has {1}% space left and contains {2} vaults that needs to be disconected.", disk, FileSystem.getAvailableSpacePercentage(disk), lstObjectsToChange.Count);

						lstObjectsToChange.ForEach(o => {
							o.LocalDiskSpaceThresholdReached = true;
							// While a disk is low, any file change in these replicas triggers
							// another check instead of waiting for the timer.
							o.ReplicaWatcher.filesChanged += ReplicaWatcher_filesChanged; // adding insurance to disconnect when a file is added to one of these watched LRs
						});
					}else if (!(ThresholdReached) && monitoredObjectsContainsResult) {
						log.InfoFormat("Disk {0} has again sufficiant space left and contains {1} vaults that needs to be conected.", disk, lstObjectsToChange.Count);

						lstObjectsToChange.ForEach(o => {
							o.LocalDiskSpaceThresholdReached = false;
							o.ReplicaWatcher.filesChanged -= ReplicaWatcher_filesChanged;
						});
					}

					//trigger event when monitored objects behind affected disk contains what we are looking for and has subscribers to the event
					if (monitoredObjectsContainsResult && LocalDiskSpaceChanged != null) {
						try {
							// All objects in the list were set to the same state just above, so
							// the first one stands for the whole group. Subscriber exceptions are
							// swallowed so other disks still get checked.
							LocalDiskSpaceChanged(this, new LocalDiskSpaceChangedEventArgs(lstObjectsToChange.Select(o => o.Name).ToList(), lstObjectsToChange.First().LocalDiskSpaceThresholdReached, disk));
						} catch { }
					}
				}
			} catch (Exception objEx) {
				log.Error(objEx);
			}

			// The timer is restarted only while something is monitored; an empty list leaves it
			// stopped.
			if (_lstMonitoredObjects.Count > 0) {
				startTimer();
			}
		}

		private void _objCheckDelay_Elapsed(object sender, ElapsedEventArgs e) {
			check();
		}

		private void ReplicaWatcher_filesChanged(object sender, FilesChangedEventArgs e) {
			//File is added to Localreplica. Check again if Threshold is reached.
			check();
		}
	}

	/// <summary>
	/// Per-replica state kept by LocalDiskSpaceMonitor; Disk groups objects for one space check.
	/// </summary>
	internal class MonitoredObject {
		/// <summary>
		/// the name of the object to monitor
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// the disk on which the <see cref="MonitoredObject"/> is stored
		/// </summary>
		public string Disk { get; set; }

		/// <summary>
		/// the path of the <see cref="MonitoredObject"/>
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// the <see cref="IReplicaWatcher"/> from the object
		/// </summary>
		public IReplicaWatcher ReplicaWatcher { get; set; }

		/// <summary>
		/// indicates whether the local disk space threshold has been reached for this monitored object
		/// </summary>
		public bool LocalDiskSpaceThresholdReached { get; set; }
	}
}
