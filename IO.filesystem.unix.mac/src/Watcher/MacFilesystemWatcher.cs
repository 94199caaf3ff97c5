using System;
using System.Threading;
using CoreServices;
using ErrorHandling;
using Foundation;
using IO.filesystem.Watcher;
using IO.Path;
using Logging;
using DaldeNor;

namespace IO.filesystem.unix.mac.Watcher
{
	/// <summary>
	/// File system watcher that watches for changes in a provided root path
	/// </summary>
	public class MacFilesystemWatcher : IFilesystemWatcher
	{
		private NSRunLoop runningLoop;
		private int buffer;
		private IPath rootPath;
		private bool disposed = false;
		private static ILog log = LogManager.GetClassLogger (typeof(MacFilesystemWatcher));
		public static object syncRoot = new object ();

		/// <summary>
		/// Gets or sets the max amount of tries to enable the filewatcher, it retries on internal error
		/// </summary>
		/// <value>The max retries on error.</value>
		public int MaxRetriesOnError { get; set; }

		private bool loopIsRunning;
		private object loopToken;
        IRootlessPathFactory pathFactory;

		/// <summary>
		/// Initializes a new instance of the <see cref="MacFilesystemWatcher"/> class.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="rootPath">Root path.</param>
		/// <param name="buffer">Buffer.</param>
		/// <param name="pathFactory">Path factory.</param>
		public MacFilesystemWatcher (string name, IPath rootPath, int buffer, IRootlessPathFactory pathFactory)
		{
			MaxRetriesOnError = 50;
			Name = name;
			this.rootPath = rootPath;
			this.buffer = buffer;
            this.pathFactory = pathFactory;
		}

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; private set; }

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="MacFilesystemWatcher"/> is reclaimed by garbage collection.
		/// </summary>
		~MacFilesystemWatcher ()
		{
			Dispose (false);
		}

		CoreServices.FSEventStream _objEventStream;


		#region Enable/disable File watcher
		/// <summary>
		/// Setups the file watcher and set the required parameters
		/// </summary>
		private void Setup (int reties)
		{
			try {
				TearDown ();

				// Latency of 100 ms lets FSEvents coalesce bursts. IgnoreSelf drops events caused
				// by this process, and FileEvents gives per-file rather than per-directory events.
				_objEventStream = new FSEventStream (new[] { rootPath.Absolute }, TimeSpan.FromMilliseconds (100), FSEventStreamCreateFlags.IgnoreSelf | FSEventStreamCreateFlags.FileEvents);

				// The lock serialises setup across all watchers, so two watchers never race while
				// capturing the run loop of a new thread.
				lock (syncRoot) {
					using (AutoResetEvent objE = new  AutoResetEvent (false)) {

						// FSEvents delivers callbacks on the run loop it is scheduled with, so a
						// dedicated thread owns a run loop that lives for as long as loopIsRunning
						// stays true.
						object token = new object ();
						loopToken = token;
						NSThread.Start (() => {
							using (new NSAutoreleasePool ()) {
								loopIsRunning = true;
								NSThread.Current.Name = String.Format ("FSEventshandler [{0}]", rootPath.Absolute);

								runningLoop = NSRunLoop.Current;
								// Signals only after runningLoop is assigned, so the waiting
								// caller never schedules the stream on a null loop.
								objE.Set ();
								while (loopIsRunning && loopToken == token) {
									try {
										// Runs in one-second slices so the loop sees loopIsRunning
										// turn false within about a second of TearDown.
										runningLoop.RunUntil (NSDate.FromTimeIntervalSinceNow (1));
									} catch (Exception ex) {
										Singleton<ErrorReportManager>.Instance.Report (2004, "Exception in FSEvents runloop for " + rootPath.Absolute + ".", ex);
										log.Error ("Exception in FSEvents runloop for " + rootPath.Absolute + ".", ex);
										OnError ((int)LogCode.FileSystemWatcher, "Exception in FSEvents runloop for " + rootPath.Absolute + ".", ex);
									}
								}

								// Cleared after the loop exits so a stopped thread's run loop is
								// not reused.
								if (loopToken == token) {
									runningLoop = null;
								}
							}
						});
						// Blocks until the new thread has published its run loop.
						objE.WaitOne ();
                    }
				}
				// Scheduling must come before Start, or the stream has no loop to deliver events
				// on.
				_objEventStream.ScheduleWithRunLoop (runningLoop);
				_objEventStream.Start ();
			} catch (Exception ex) {
				// Retries recursively with a growing delay: retry 0 waits 100 ms, retry 10 waits
				// 600 ms. Reaching MaxRetriesOnError only logs, so the stream field may stay null.
				if (reties == this.MaxRetriesOnError) {
					Singleton<ErrorReportManager>.Instance.Report ((int)LogCode.FSW_FailedToStart, String.Format ("Enableling windows filesysten watcher failed after {0} tries", MaxRetriesOnError), ex);
					log.Fatal (String.Format ("Enableling windows filesysten watcher failed after {0} tries", MaxRetriesOnError), ex);
				} else {
					log.Debug (String.Format ("Enableling windows filesysten watcher failed retry for {0} time(s)", reties), ex);
					Thread.Sleep (100 + (50 * reties));
					Setup (++reties);
				}
			}
		}

		/// <summary>
		/// Closes the watcher and resets all internal fields
		/// </summary>
		private void TearDown ()
		{
			try {
				// Setting this first lets the run loop thread exit even if disposing the stream
				// throws.
				loopIsRunning = false;
				if (_objEventStream != null) {
					// Unsubscribes before disposing so no callback reaches this instance after
					// teardown.
					_objEventStream.Events -= OnFSEventStreamEvents;
					if (_objEventStream != null) {
						_objEventStream.Dispose ();
					}
					_objEventStream = null;
				}
			} catch {
			}
		}
		#endregion

		#region Sending events
		/// <summary>
		/// Informs anyone who is subscribed that a file or folder has been changed
		/// </summary>
		/// <param name="event">The filesystem event.</param>
		private void SendChange (IFilesystemEvent @event)
		{
			var handler = PathsChanged;
			handler?.Invoke (this, new FSChangeEventArgs (@event));
		}
		#endregion

		#region 
		/// <summary>
		/// Handles the File deleted change.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event data.</param>
		private void HandleChanges (object sender, System.IO.FileSystemEventArgs e)
		{

		}

		/// <summary>
		/// Handles a bufferoverflow when there are a lot of files changed
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Arguments</param>
		private void HandleError (object sender, System.IO.ErrorEventArgs e)
		{
			Singleton<ErrorReportManager>.Instance.Report ((int)LogCode.FSW_BufferOverflow, "An error occurred in the FileSystemWatcher. Probably just too many files changed. A fullSync will be scheduled.", e.GetException ());
			OnError ((int)LogCode.FSW_BufferOverflow, "An error occurred in the FileSystemWatcher. Probably just too many files changed. A fullSync will be scheduled.");
		}

		/// <summary>
		/// Handles the File rename change.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event data.</param>
		private void HandleRenamed (object sender, System.IO.RenamedEventArgs e)
		{

		}
		#endregion

		public event EventHandler Started;
		public event EventHandler Pauzed;
		public event EventHandler Stopped;
		public event EventHandler<ErrorEventArgs> Error;
		public event EventHandler<FSChangeEventArgs> PathsChanged;

		public void Start ()
		{
			TearDown ();
			Setup (0);
			// Subscribes after Setup, which has already started the stream, so events arriving in
			// that short gap are not forwarded.
			_objEventStream.Events += OnFSEventStreamEvents;
			Started?.Invoke (this, new EventArgs ());
		}
        


        /// <summary>
        /// A failure on one event is reported and the rest of the batch is still processed.
        /// </summary>
        private void OnFSEventStreamEvents(object sender, FSEventStreamEventsArgs e)
        {
            try
            {
                string logPath = "";

                foreach (var fsEvent in e.Events)
                {
                    try
                    {
                        logPath = fsEvent.Path;

                        //Ignore fscheck
                        if (fsEvent.Path.Contains(".fscheck.tmp"))
                        {
                            continue;
                        }

                        //second condition check for root components (eg. T folder)
                        if (fsEvent.Path.Equals(this.rootPath.Absolute))
                        {
                            continue;
                        }

                        var replicaEvent = GetReplicaEventForFilesystemEvent(fsEvent);

                        if(replicaEvent != null)
                        {
                            SendChange(replicaEvent);
                        }
                    }
                    catch (Exception broadEx)
                    {
                        log.Error("Exception occurred while creating ReplicaEvent for FilesystemEvent from path :" + logPath + ". ", broadEx);
                        OnError((int)LogCode.FileSystemWatcher, "Exception occurred while creating ReplicaEvent for FilesystemEvent from path :" + logPath + ". ", broadEx);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred when receiving events. Reporting Error.", ex);
                OnError((int)LogCode.FileSystemWatcher, "Exception occurred when receiving events. Reporting Error.", ex);
            }
        }


        /// <summary>
        /// Flag order matters because FSEvents may combine several flags in one event. Created wins
        /// over Removed, which wins over Renamed, then metadata, owner and finally content changes.
        /// Returns null when no handled flag is set.
        /// </summary>
        private IFilesystemEvent GetReplicaEventForFilesystemEvent(FSEvent filesystemEvent)
        {
            var flags = filesystemEvent.Flags;

            var relativePath = PathHelper.GetRelativePath(rootPath.Absolute, filesystemEvent.Path);

            //File or Directory item was created
            if (flags.HasFlag(FSEventStreamEventFlags.ItemCreated))
            {
                //if the item actually doesnt exist we need te send deletion event. Weird but true.
                if (!System.IO.File.Exists(filesystemEvent.Path) && !System.IO.Directory.Exists(filesystemEvent.Path))
                {
                    return new FilesystemEvent(pathFactory.CreateFromRelativePath(rootPath.Absolute, relativePath), FilesystemEventType.Deleted);
                }
                else
                {
                    return new FilesystemEvent(pathFactory.CreateFromRelativePath(rootPath.Absolute, relativePath), FilesystemEventType.New);
                }
            }

            //File or Directory item was removed
            if (flags.HasFlag(FSEventStreamEventFlags.ItemRemoved))
            {
                return new FilesystemEvent(pathFactory.CreateFromRelativePath(rootPath.Absolute, relativePath), FilesystemEventType.Deleted);
            }

            // File or Directory item was renamed.
            if (flags.HasFlag(FSEventStreamEventFlags.ItemRenamed))
            {
                //the file or directory pointed to by kFSEventStreamEventFlagItemRenamed no longer exists
                if (!System.IO.File.Exists(filesystemEvent.Path) && !System.IO.Directory.Exists(filesystemEvent.Path))
                {
                    return new FilesystemEvent(pathFactory.CreateFromRelativePath(rootPath.Absolute, relativePath), FilesystemEventType.RenameDelete, true);
                }
                else
                {
                    //File or Directory system object’s extended attributes were modified
                    if (flags.HasFlag(FSEventStreamEventFlags.ItemXattrMod))
                    {
                        return new FilesystemEvent(pathFactory.CreateFromRelativePath(rootPath.Absolute, relativePath), FilesystemEventType.DataUpdated);
                    }
                    else
                    {
                        return new FilesystemEvent(pathFactory.CreateFromRelativePath(rootPath.Absolute, relativePath), FilesystemEventType.RenameNew, true);
                    }

                }
            }

            //File or Directory system object was inode-metadata-modified
            if (flags.HasFlag(FSEventStreamEventFlags.ItemInodeMetaMod))
            {
                return new FilesystemEvent(pathFactory.CreateFromRelativePath(rootPath.Absolute, relativePath), FilesystemEventType.DataUpdated);
            }

            //File or Directory owner was changed
            if (flags.HasFlag(FSEventStreamEventFlags.ItemChangeOwner))
            {
                return new FilesystemEvent(pathFactory.CreateFromRelativePath(rootPath.Absolute, relativePath), FilesystemEventType.DataUpdated);
            }

            //File item was modified
            if (flags.HasFlag(FSEventStreamEventFlags.ItemIsFile))
            {
                if (flags.HasFlag(FSEventStreamEventFlags.ItemModified) || flags.HasFlag(FSEventStreamEventFlags.ItemXattrMod))
                {
                    return new FilesystemEvent(pathFactory.CreateFromRelativePath(rootPath.Absolute, relativePath), FilesystemEventType.DataUpdated);
                }
            }

            return null;
        }

        /// <summary>
        /// Pauzes this instance of the filewatcher. This is a complete shutdown of all file watcher components.
        /// </summary>
        public void Pauze ()
		{
			TearDown ();
			Pauzed?.Invoke (this, new EventArgs ());
		}

		/// <summary>
		/// Stop this instance of the filewatcher. This is a complete shutdown of all file watcher components.
		/// </summary>
		public void Stop ()
		{
			TearDown ();
			Stopped?.Invoke (this, new EventArgs ());
		}

		/// <summary>
		/// Informs anyone who is subscribed that an error occurred
		/// </summary>
		/// <param name="code">Error code.</param>
		/// <param name="message">Message.</param>
		/// <param name="ex">Exception.</param>
		private void OnError (int code, string message = "", Exception ex = null)
		{
			Error?.Invoke (this, new ErrorEventArgs (code, message, ex));
		}

        public void Dispose()
        {
            Dispose(true);
        }

        public void Flush ()
		{
            // Forces pending events to be delivered now. This requires Start to have created the
            // stream.
            _objEventStream.FlushSync ();   
        }

        /// <summary>
        /// Standard dispose pattern. The finalizer passes false and so skips TearDown.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    TearDown();
                }

                // Indicate that the instance has been disposed. 
                disposed = true;
            }
        }
    }
}
