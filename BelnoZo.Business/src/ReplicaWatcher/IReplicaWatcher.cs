using System;
using System.Collections.Generic;
using Utilities.ErrorReporting;

namespace BelnoZo.Business.ReplicaWatcher {
    /// <summary>
    /// Signals that a single path has changed.
    /// </summary>
    public delegate void FileChangedEventHandler(string pPath);

    /// <summary>
    /// Define all methods a ReplicaWatcher needs to have in order to work with DorneVio Client
    /// </summary>
    public interface IReplicaWatcher : IDisposable {
        
        /// <summary>
        /// How long does the watcher need to wait before it fires events. This
        /// can be useful if for example the FileSystemWatcher is put on the Root
        /// of a large drive. Every time a file changes the events are fired.
        /// When moving a directory with thousands of files into the root, this
        /// will result into thousands of events being fired while they only
        /// would need to be fired once. To avoid this you can change the Delay
        /// (initial value is 10 seconds). Every time a new event is fired the
        /// delay is reset.
        /// </summary>
        int Delay { get; set; }

        /// <summary>
        /// Defines errors which can occur while watching the replica.
        /// </summary>
        event EventHandler error;

        #region event for native filechange operations

        /// <summary>
        /// Defines the method to be run when any kind of filechange
        /// occurs in the replica.
        /// </summary>
        event FilesChangedEventHandler filesChanged;
        #endregion

        /// <summary>
        /// This method will be fired when there is
        /// an error inside this watcher. This method will fire the
        /// error event by default.
        /// </summary>
        void onError();

        /// <summary>
        /// Signals listeners that the files have changed.
        /// </summary>
        void notifyChangedFiles();

        /// <summary>
        /// Takes the changed paths as one list, in line with the Delay above, which gathers a burst
        /// of file events into a single notification. pFullSyncRequired tells listeners to sync the
        /// whole replica, not just the listed paths.
        /// </summary>
        void onFilesChanged(List<string> pChangedPaths, bool pFullSyncRequired);

        #region Replica Changed
        /// <summary>
        /// This method fires in case the underlying replica has been
        /// mounted/dismounted or reopened. Careful attention must be made
        /// when this occurs because the previously set file watcher will
        /// not work anymore. If the handler needs to watch for changes
        /// of this workspace you need to stop watching and start watching
        /// again.
        /// </summary>
        void onReplicaChanged();

        /// <summary>
        /// This event fires whenever the underlying replica has been
        /// mounted/dismounted or reopened. Careful attention must be made
        /// when this occurs because the previously set file watcher will
        /// not work anymore. If the handler needs to watch for changes
        /// of this workspace you need to stop watching and start watching
        /// again.
        /// </summary>
        event EventHandler replicaChanged;
        #endregion
    }
}
