/*
 * Carries the outcome of a sync run to event handlers: the SyncResult, whether archive removal or
 * a new full sync is needed, the failed paths keyed by string, and the conflicts found. Every
 * value is set by the constructor, and only Result can be changed afterwards.
 */
using System;
using System.Collections.Generic;

using Sync;

namespace BelnoZo.Business.Syncing
{
    public class CompletedEventArgs : EventArgs
    {
        public CompletedEventArgs(SyncResult pResult, bool pArchiveRemovalRequired,
            bool pNewFullSyncRequired, Dictionary<string, FailedPathInfo> pFailedPaths,
                List<ConflictInfo> pConflicts)
        {
            _enmResult = pResult;
            // The dictionary and list are stored as given, not copied, so handlers see and can
            // change the very instances the caller passed in, null included.
            _dicFailedPaths = pFailedPaths;
            _lstConflicts = pConflicts;
            this._blnNewFullSyncRequired = pNewFullSyncRequired;
            this._blnArchiveRemovalRequired = pArchiveRemovalRequired;
        }

        #region Properties

        private SyncResult _enmResult;
        public SyncResult Result
        {
            get { return _enmResult; }
            set { _enmResult = value; }
        }

        private bool _blnNewFullSyncRequired;
        public bool NewFullSyncRequired { get { return _blnNewFullSyncRequired; } }

        private bool _blnArchiveRemovalRequired;
        public bool ArchiveRemovalRequired { get { return _blnArchiveRemovalRequired; } }

        private Dictionary<String, FailedPathInfo> _dicFailedPaths;
        public Dictionary<String, FailedPathInfo> FailedPaths
        {
            get { return _dicFailedPaths; }
        }

        private List<ConflictInfo> _lstConflicts;
        public List<ConflictInfo> Conflicts
        {
            get { return _lstConflicts; }
        }
        #endregion

    }
}
