using SyncLib.DB.Models;

namespace SyncLib.Client.Syncing
{
    using Event = SyncLib.DB.Models.Event;
    /// <summary>
    /// 
    /// A compare event is the result of comparing an IInfoPair with a ConflictAlgorithm. If the conflict boolean is 
    /// true, then the IInfoPair is a conflict. The TypeOfConflict says what type of conflict. The Event is the 
    /// resulting event. If a conflict is solved, then the first event is the local event and the second event is the
    /// remote event.
    /// 
    /// </summary>
    public interface ICompareEvent
    {
        #region Properties

        /// <summary>
        /// Gets the event
        /// </summary>
        Event Event
        {
            get;
        }

        /// <summary>
        /// Negotiate?
        /// </summary>
        bool Negotiate
        {
            get;
        }

        /// <summary>
        /// IS the event we compared a conflict?
        /// </summary>
        bool IsConflict
        {
            get;
        }

        /// <summary>
        /// Force sync the event without conflict
        /// </summary>
        bool Force
        {
            // Settable so a caller can push the event through without conflict handling.
            get;
            set;
        }

        ///<summary>
        ///Conflict types of the event pair.
        ///</summary>
        EventConflict ConflictTypes
        {
            get;
        }

        ///<summary>
        ///Series of files beeing in conflict between different case.
        ///</summary>
        ///
        bool IncompatibleCaseSensitivity
        {
            get;
        }
        #endregion

        ///<summary>
        /// Sets the event pair to a conflict.
        ///</summary>
        ///<param name="local">Local event</param>
        ///<param name="remote">Remote event</param>
        void SetConflict(Event local, Event remote);
        ///<summary>
        /// Sets conflict types of the event pair.
        ///</summary>
        ///<param name="conflictTypes">Conflict types of the event pair</param>
        void SetConflict(EventConflict conflictTypes);

        ///<summary>
        /// If they are eventinfos of folders realizing a conflict of separate letter case.
        ///</summary>
        void SetIncompatibleCaseSensitivity();


        ///<summary>
        /// Resolves a conflict the defualt implemenation merges the changes.
        ///</summary>
        void ResolveConflict();
    }
}
