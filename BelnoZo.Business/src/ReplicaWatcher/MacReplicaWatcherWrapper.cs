/*
 * Adapts a file system watcher to IReplicaWatcher. The constructor checks its arguments,
 * subscribes to the watcher's error and filesChanged events, and starts the watcher with the path
 * and delay. Each batch the watcher reports is turned into SyncLib replica events, built relative
 * to the root path, and raised again through filesChanged unless the batch is empty. Watcher
 * errors are forwarded through the error event. notifyChangedFiles asks the watcher to flush
 * pending changes. Dispose unsubscribes, disposes the watcher and clears the reference, so IsOpen
 * becomes false and any later flush or second Dispose throws NullReferenceException.
 */
using Logging;
using Microsoft.Win32;
using BelnoZo.Branding;
using System;
using System.Collections.Generic;
using System.IO;
using Utilities;

namespace BelnoZo.Business.ReplicaWatcher
{
    public class MacReplicaWatcherWrapper : IReplicaWatcher, IDisposable
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(MacReplicaWatcherWrapper));

        private readonly String rootPath = "";

        private int _intDelay;

        private Utilities.Interfaces.IFileSystemWatcher _objWatcher;

        public event EventHandler error;

        public event FilesChangedEventHandler filesChanged;

        public MacReplicaWatcherWrapper(string pPath, int pDelay)
        {
            if (string.IsNullOrEmpty(pPath))
            {
                throw new ArgumentNullException(nameof(pPath));
            }

            // Only zero is rejected, and it is reported as ArgumentNullException. Negative delays
            // are accepted.
            if (pDelay == 0)
            {
                throw new ArgumentNullException(nameof(pDelay));
            }

            // The Delay setter changes only this field. The watcher keeps the delay it was given
            // in init.
            this._intDelay = pDelay;
            this._objWatcher = new Utilities.FileSystemWatcher();
            this._objWatcher.error += new EventHandler(this.ObjWatcher_Error);
            this._objWatcher.filesChanged += new Utilities.Interfaces.FilesChangedEventHandler(this.ObjWatcher_FilesChanged);
            this._objWatcher.init(pPath, pDelay);
            // rootPath is the base path passed to every ReplicaEvent built in
            // ObjWatcher_FilesChanged.
            rootPath = pPath;
        }

        public int Delay
        {
            get
            {
                return this._intDelay;
            }
            set
            {
                this._intDelay = value;
            }
        }

        public bool IsOpen
        {
            get
            {
                return this._objWatcher != null;
            }
        }

        public void Dispose()
        {
            // Unsubscribing works with new delegate instances because delegates compare equal when
            // they have the same target and method.
            this._objWatcher.error -= new EventHandler(this.ObjWatcher_Error);
            this._objWatcher.filesChanged -= new Utilities.Interfaces.FilesChangedEventHandler(this.ObjWatcher_FilesChanged);
            this._objWatcher.Dispose();
            this._objWatcher = null;
        }

        public void notifyChangedFiles()
        {
            this._objWatcher.Flush();
        }

        public void onError()
        {
            if (this.error != null)
            {
                this.error(this, new EventArgs());
            }
        }

        public void onFilesChanged(List<SyncLib.Event.IReplicaEvent> pChangedPaths)
        {
            // Empty batches are dropped, so subscribers only receive batches with at least one
            // event.
            if (this.filesChanged != null && pChangedPaths.Count > 0)
            {
                this.filesChanged(this, new FilesChangedEventArgs(pChangedPaths));
            }
        }

        private void ObjWatcher_FilesChanged(object sender, Utilities.Interfaces.FilesChangedEventArgs e)
        {
            var replicaEvents = new List<SyncLib.Event.IReplicaEvent>();
            e.ChangedPaths.ForEach(p =>
            {
                // EventTypeString must be a ReplicaEventType member name, matched
                // case-sensitively, or a number. Otherwise Enum.Parse throws inside ForEach and no
                // event from the batch is raised.
                var rep = new SyncLib.Event.ReplicaEvent(this.rootPath, p.FullPath, (SyncLib.DB.ReplicaEventType)Enum.Parse(typeof(SyncLib.DB.ReplicaEventType), p.EventTypeString))
                {
                    IsRenameCandidate = p.IsRenameCandidate
                };
                replicaEvents.Add(rep);
            });
            this.onFilesChanged(replicaEvents);
        }

        private void ObjWatcher_Error(object sender, EventArgs e)
        {
            this.onError();
        }
    }
}
