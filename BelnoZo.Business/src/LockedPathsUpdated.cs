/*
 * Reports a path and whether it is now locked or unlocked.
 */
using IO.Filesystem.Locking;

namespace BelnoZo.Business
{
    public delegate void LockedPathsUpdated(ILockedPath pLockedPath, bool pLocked);
}
