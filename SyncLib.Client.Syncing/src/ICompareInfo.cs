/*
 * Mirrors ICompareEvent but holds a client event info instead of an event: a comparison result
 * that can be marked as a conflict, forced, flagged for a letter-case clash, and resolved.
 */
using SyncLib.DB.Models.Info;

namespace SyncLib.Client.Syncing
{
    public interface ICompareInfo
    {
        SyncLib.DB.Models.Info.IClientEventInfo EventInfo { get; }
        bool Negotiate { get; }
        bool IsConflict { get; }
		/// <summary>
		/// Force is the only settable property here; conflict state and the case flag change only
		/// through the SetConflict and SetIncompatibleCaseSensitivity calls.
		/// </summary>
		bool Force { get; set; }
		EventConflict ConflictTypes { get; }

		///<summary>
		///Series of files beeing in conflict between different case.
		///</summary>
		///
		bool IncompatibleCaseSensitivity { get; }

		void SetConflict(SyncLib.DB.Models.Info.IClientEventInfo local, SyncLib.DB.Models.Info.IClientEventInfo remote);
		void SetConflict(EventConflict conflictTypes);
		void SetIncompatibleCaseSensitivity();
		void ResolveConflict();
    }
}
