/*
 * Watches one directory tree on macOS through an FSEvents stream and turns the raw events into
 * New, Deleted, DataUpdated and PropertiesUpdated events, which a delayed queue collects before
 * raising filesChanged. init normalises the path, creates the stream and starts a dedicated thread
 * that spins an NSRunLoop; the calling thread blocks until that run loop is captured, then
 * schedules and starts the stream on it. Each stream callback runs on that thread, skips the root
 * and ".fscheck.tmp" paths, classifies the rest by their flags and adds them to the queue. Dispose
 * clears the run flag so the thread ends, and releases the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using CoreFoundation;
using CoreServices;
using Foundation;
using Logging;
using DaldeNor;
using ErrorHandling;
using Utilities.Delay;
using Utilities.Interfaces;

namespace Utilities.MacOS
{
    public class FileSystemWatcher : Utilities.Interfaces.IFileSystemWatcher, IDisposable
    {

        // Events names from replica.
        readonly static string EVENTTYPE_NEW               = "New";
        readonly static string EVENTTYPE_DELETED           = "Deleted";
        readonly static string EVENTTYPE_DATAUPDATED       = "DataUpdated";
        readonly static string EVENTTYPE_PROPERTIESUPDATED = "PropertiesUpdated";
        readonly static string EVENTTYPE_SYNCRENAME        = "SyncRename";

        private static readonly ILog log = LogManager.GetClassLogger(typeof(FileSystemWatcher));

        /// <summary>
        /// Guards creation of the run-loop thread; if a run loop is already captured, a later init
        /// reuses it instead of starting another thread.
        /// </summary>
        private Object _objLock = new Object();
        private string _strWatchPath;
        private FSEventStream _objEventStream;
        /// <summary>
        /// Handed to the stream as its latency, the time the system coalesces events before
        /// delivering them; built from whole seconds in init.
        /// </summary>
        private TimeSpan _tsEventLatency;
        private NSRunLoop _objRunLoop;
        /// <summary>
        /// Polled by the run-loop thread about once a second; Dispose clears it so that thread
        /// leaves its loop and resets _objRunLoop to null.
        /// </summary>
        private bool _blnKeepRunning;
        private IDelayedQueueComponent _SendPathsDelay;
        private bool disposedValue;

        public event EventHandler error;
        public event Utilities.Interfaces.FilesChangedEventHandler filesChanged;

        public FileSystemWatcher()
        {
            // 3000 is the delay given to DelayedQueueComponent; its unit and how it batches
            // changes are defined by that class.
            _SendPathsDelay = new DelayedQueueComponent(3000);

            // Route delayed queue events.
            _SendPathsDelay.Error += (s, e) => { if (error != null) error(s, e); };
            // Rewraps the queued batch in the interface's event args, so subscribers receive the
            // same list of changes the queue collected.
            _SendPathsDelay.FilesChanged += (s, e) =>
            {
                List<IFilesystemEvent> pChanges = e.ChangedPaths;
                filesChanged(s, new Utilities.Interfaces.FilesChangedEventArgs(pChanges));
            };
        }

        /// <summary>
        /// Returns true only when the path exists as a directory and the stream has been started; a
        /// missing directory returns false without reporting, while any exception, such as a null
        /// path failing at Trim, is reported and also returns false. pDelay is in seconds.
        /// </summary>
        public bool init(String pWatchPath, int pDelay)
        {
            try
            {
                _tsEventLatency = TimeSpan.FromSeconds(pDelay);
                // Trailing separators are removed so the root compares equal to event paths and
                // prefixes cut cleanly, e.g. "/Users/a/" becomes "/Users/a"; a lone "/" is kept,
                // since trimming it would leave an empty path.
                _strWatchPath = pWatchPath.Trim();

                // remove ending '/'
                if (_strWatchPath != System.IO.Path.DirectorySeparatorChar.ToString())
                {
                    _strWatchPath = _strWatchPath.TrimEnd(System.IO.Path.DirectorySeparatorChar);
                }

                if (Directory.Exists(_strWatchPath))
                {
                    Console.WriteLine("Creating new FSEventStream: latency={0}, path={1}", _tsEventLatency, _strWatchPath);

                    // FileEvents requests events for individual files rather than only their
                    // directories, and IgnoreSelf drops events caused by this process.
                    _objEventStream = new FSEventStream
                        (
                            new string[] { _strWatchPath },
                            _tsEventLatency,
                            FSEventStreamCreateFlags.FileEvents | FSEventStreamCreateFlags.IgnoreSelf
                        );

                    _objEventStream.Events += OnFSEventStreamEvents;

                    // Start monitoring
                    _blnKeepRunning = true;
                    lock (_objLock)
                    {
                        if (_objRunLoop == null)
                        {
                            // The AutoResetEvent makes init wait until the new thread has stored
                            // its NSRunLoop, because scheduling the stream below needs that run
                            // loop.
                            using (AutoResetEvent objE = new AutoResetEvent(false))
                            {
                                NSThread.Start(delegate ()
                                {
                                    // The pool lets Objective-C objects created on this thread be
                                    // released while it runs.
                                    using (NSAutoreleasePool objNSAutoreleasePool = new NSAutoreleasePool())
                                    {
                                        NSThread.Current.Name = string.Format("FSEventshandler [{0}]", _strWatchPath);

                                        // Keep track of the run loop on this thread.
                                        _objRunLoop = NSRunLoop.Current;
                                        objE.Set();

                                        // Spin until we're done.
                                        while (_blnKeepRunning)
                                        {
                                            try
                                            {
                                                // RunUntil returns after at most one second so the
                                                // flag is rechecked; exceptions are logged and raise
                                                // error but do not end the loop.
                                                _objRunLoop.RunUntil(NSDate.FromTimeIntervalSinceNow(1));
                                            }
                                            catch (Exception pException)
                                            {
                                                log.Error(string.Format("Exception in FSEvents runloop for {0}.", _strWatchPath), pException);
                                                if (error != null) error(this, new EventArgs());
                                            }
                                        }

                                        // Clearing the field lets a later init start a fresh
                                        // thread.
                                        _objRunLoop = null;
                                    }
                                });

                                // Wait until we've set the run loop.
                                objE.WaitOne();
                            }
                        }
                    }

                    // Start file monitoring on our runloop.
                    _objEventStream.ScheduleWithRunLoop(_objRunLoop); // Throws exception.
                    // Events flow to OnFSEventStreamEvents only after the stream has been both
                    // scheduled on the run loop and started.
                    _objEventStream.Start();

                    return true;
                }
            }
            catch(Exception pException)
            {
                ErrorReportManager.Instance.Report(LogCode.FSWatcherMacStartFailed, "Failed to start FSWatcher on macOS", pException);
            }

            return false;
        }

        /// <summary>
        /// Each event is handled in its own try, so a failing path only raises error and the rest
        /// of the batch is still queued; the outer catch covers failures while enumerating
        /// args.Events.
        /// </summary>
        private void OnFSEventStreamEvents(Object sender, FSEventStreamEventsArgs args)
        {
            try
            {
                // Convert to Replica-like events.
                foreach (FSEvent pFilesystemEvent in args.Events)
                {
                    try
                    {
                        // Paths containing ".fscheck.tmp" anywhere are dropped, and an event for
                        // the watched root itself is skipped.
                        if (!pFilesystemEvent.Path.Contains(".fscheck.tmp"))
                        {
                            if(pFilesystemEvent.Path.Equals(_strWatchPath))
                            {
                                continue;
                            }

                            IFilesystemEvent pReplicaEvent = GetReplicaEventForFilesystemEvent(pFilesystemEvent);

                            if (pReplicaEvent != null)
                            {
                                _SendPathsDelay.AddChangedFile(pReplicaEvent);
                            }
                        }
                    }
                    catch(Exception pEventException)
                    {
                        log.Error("Exception occurred while creating ReplicaEvent for FilesystemEvent: ", pEventException);
                        if (error != null) error(this, new EventArgs());
                    }
                }
            }
            catch(Exception pEventsException)
            {
                log.Error("Exception occurred when receiving events. Reporting Error.", pEventsException);
                if (error != null) error(this, new EventArgs());
            }
        }

        /// <summary>
        /// Keeps IsRenameCandidate only on candidates whose path, compared case-insensitively,
        /// appears in no other event of the list; e.g. a candidate for "/w/A.txt" alongside another
        /// event for "/w/a.txt" has its flag cleared.
        /// </summary>
        void MarkEventsAsRename(List<IFilesystemEvent> pChanges)
        {
            List<IFilesystemEvent> pSimpleRenames = pChanges.Where(c => c.IsRenameCandidate).ToList();
            foreach (IFilesystemEvent fsEvent in pSimpleRenames)
            {
                fsEvent.IsRenameCandidate = !pChanges.Any(ch => !ch.Equals(fsEvent) && ch.FullPath.ToLower() == fsEvent.FullPath.ToLower());
            }
        }

        /// <summary>
        /// One FSEvent can carry several flags, so they are tested in a fixed priority: created,
        /// removed, renamed, attribute, xattr, Finder info. Created wins unless Removed is also set
        /// and the path is gone, e.g. Created plus Removed on a vanished file falls through to
        /// Deleted. Any other flag mix, including ItemCloned alone, yields null.
        /// </summary>
        private IFilesystemEvent GetReplicaEventForFilesystemEvent(FSEvent pFilesystemEvent)
        {
            // These flags are part of MacOS 10.13
            FSEventStreamEventFlags pFlags = pFilesystemEvent.Flags;
            if (pFlags.HasFlag(FSEventStreamEventFlags.ItemCreated)
                && !(pFlags.HasFlag(FSEventStreamEventFlags.ItemRemoved)
                     && !System.IO.File.Exists(pFilesystemEvent.Path)
                     && !System.IO.Directory.Exists(pFilesystemEvent.Path)))
            {
                return new FilesystemEvent(GetRelativePath(pFilesystemEvent.Path), pFilesystemEvent.Path, EVENTTYPE_NEW);
            }
            else if (pFlags.HasFlag(FSEventStreamEventFlags.ItemRemoved))
            {
                // Removed is checked before Renamed, so an event with both is reported as a plain
                // Deleted without the extra true argument.
                return new FilesystemEvent(GetRelativePath(pFilesystemEvent.Path), pFilesystemEvent.Path, EVENTTYPE_DELETED);
            }
            else if (pFlags.HasFlag(FSEventStreamEventFlags.ItemRenamed))
            {
                // This can also mean, that the item has been moved away or to the watched path.
                if(!System.IO.File.Exists(pFilesystemEvent.Path) && !System.IO.Directory.Exists(pFilesystemEvent.Path))
                {
                    // Probably a deleted event.
                    return new FilesystemEvent(GetRelativePath(pFilesystemEvent.Path), pFilesystemEvent.Path, EVENTTYPE_DELETED, true);
                }
                else
                {
                    // If also contains ItemModified -> Modified.
                    if (pFlags.HasFlag(FSEventStreamEventFlags.ItemModified))
                    {
                        // For a rename whose item still exists, ItemModified makes it a data
                        // update; without it the event becomes New with the extra true argument,
                        // just as a rename whose item is gone becomes Deleted with it.
                        return new FilesystemEvent(GetRelativePath(pFilesystemEvent.Path), pFilesystemEvent.Path, EVENTTYPE_DATAUPDATED);
                    }
                    else
                    {
                        // New rename event. Will be assigned with second Event that is (hopefully) emitted for that file
                        return new FilesystemEvent(GetRelativePath(pFilesystemEvent.Path), pFilesystemEvent.Path, EVENTTYPE_NEW, true);
                    }
                }
            }
            else if (pFlags.HasFlag(FSEventStreamEventFlags.ItemAttributeModified))
            {
                // Trivial set (no need to resync here)
                if (pFlags.HasFlag(FSEventStreamEventFlags.ItemModified))
                {
                    // An attribute change that also has ItemModified counts as a data update; an
                    // attribute-only change becomes PropertiesUpdated.
                    return new FilesystemEvent(GetRelativePath(pFilesystemEvent.Path), pFilesystemEvent.Path, EVENTTYPE_DATAUPDATED);
                }
                else
                {
                    return new FilesystemEvent(GetRelativePath(pFilesystemEvent.Path), pFilesystemEvent.Path, EVENTTYPE_PROPERTIESUPDATED);
                }
            } else if(pFlags.HasFlag(FSEventStreamEventFlags.ItemXattrMod))
            {
                // Same as ItemAttributeModified.
                return new FilesystemEvent(GetRelativePath(pFilesystemEvent.Path), pFilesystemEvent.Path, EVENTTYPE_PROPERTIESUPDATED);
            }
            else if(pFlags.HasFlag(FSEventStreamEventFlags.ItemFinderInfoMod))
            {
                // Same as the two before (aka supported change)
                return new FilesystemEvent(GetRelativePath(pFilesystemEvent.Path), pFilesystemEvent.Path, EVENTTYPE_PROPERTIESUPDATED);
            }
            else if(pFlags.HasFlag(FSEventStreamEventFlags.ItemCloned))
            {
                // From some research: this flag only occurs in connection with ItemModified or ItemCreated.
                // Uncovered case (do we report a change?) - no, this is the source file.
            }
            // Null tells the caller to queue nothing for this event.
            return null; // other cases, aka. no change, metadata change.
        }

        /// <summary>
        /// Strips the watch root and one leading separator, e.g. root "/w" and "/w/sub/f.txt" give
        /// "sub/f.txt"; the root itself maps to the separator.
        /// </summary>
        private string GetRelativePath(string pPath)
        {
            if(pPath.Equals(_strWatchPath))
            {
                return System.IO.Path.DirectorySeparatorChar.ToString();
            }
            else if (pPath.StartsWith(_strWatchPath))
            {
                string pRelPath = pPath.Remove(0, _strWatchPath.Length);
                if(pRelPath.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    pRelPath = pRelPath.Remove(0, 1);
                }

                return pRelPath;
            } else
            {
                // Thrown for paths that do not start with the root; in OnFSEventStreamEvents this
                // is caught per event and raises error.
                throw new Exception("Path is not absolute, or not part of the watched directory");
            }
        }

        public void Flush()
        {
            // Pushes events still held back by the latency through the handler before returning;
            // needs a stream created by a successful init.
            _objEventStream.FlushSync();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The handler is detached before the stream is disposed, so no further
                    // callbacks reach this instance.
                    _blnKeepRunning = false;
                    if (_objEventStream != null)
                    {
                        _objEventStream.Events -= OnFSEventStreamEvents;
                        _objEventStream.Dispose();
                        _objEventStream = null;
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
