using System;

namespace SyncLib.DB.Indexing
{
    /// <summary>
    /// Possible solutions to indexing problems
    /// NOTE: Never change the value or order of existing items in this enum
    /// since they are associated with stored values
    /// </summary>
    public enum IndexSolution
    {
        /// <summary>
        /// Values are stored by their position, so add new entries only at the end.
        /// </summary>
        Retry,
        RemoveLocal,
        Ignore,
        Resolved,
        UserAction,
        Index,
        // Added: members that callers use and no copy of this enum declared.
        CauseChange,
        CauseNothing,
        IGNORE,
        NONE,
        Overwrite,
        RESOLVED,
        retryPath,
        Unset,
    }
}
