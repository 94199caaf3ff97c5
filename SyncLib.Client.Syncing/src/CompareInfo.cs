/*
 * Holds the outcome of comparing one client event info: conflict details, negotiate and force
 * flags, and a case-sensitivity flag. IsConflict mirrors whether ConflictTypes is non-null,
 * recomputed by each constructor and SetConflict call. ResolveConflict clears both at once.
 */
using SyncLib.Client.Replica;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using System;

namespace SyncLib.Client.Syncing
{
    public class CompareInfo : ICompareInfo
    {
        public IClientEventInfo EventInfo { get; private set; }
        public Boolean IsConflict { get; private set; }
        public Boolean Negotiate { get; private set; }
        public Boolean Force { get; set; }
        public EventConflict ConflictTypes { get; private set; }
        public bool IncompatibleCaseSensitivity { get; private set; }
        /// <summary>
        /// Chains to the full constructor with no conflict and negotiate off, so IsConflict ends
        /// false.
        /// </summary>
        public CompareInfo(IClientEventInfo eventInfo):this(eventInfo,null,false)
        {
        }
        public CompareInfo(IClientEventInfo eventInfo, EventConflict conflictTypes, Boolean negotiate)
        {
            this.EventInfo = eventInfo;
            this.Negotiate = negotiate;
            this.ConflictTypes = conflictTypes;
            this.IsConflict = this.ConflictTypes == null ? false : true;
        }

        /// <summary>
        /// Builds a fresh EventConflict from the local and remote infos; since a newly built object
        /// is never null, IsConflict becomes true.
        /// </summary>
        public void SetConflict(IClientEventInfo local, IClientEventInfo remote)
        {
            this.ConflictTypes = new EventConflict(local, remote);
            this.IsConflict = this.ConflictTypes == null ? false : true;
        }

        public void SetConflict(EventConflict conflictTypes)
        {
            this.ConflictTypes = conflictTypes;
            this.IsConflict = this.ConflictTypes == null ? false : true;
        }

        public void ResolveConflict()
        {
            this.IsConflict = false;
            this.ConflictTypes = null;
        }

        public void SetIncompatibleCaseSensitivity()
        {
            this.IncompatibleCaseSensitivity = true;
        }
    }
}
