/*
 * Reasons stored on an Index record; ToIndex is zero, the default.
 */
namespace SyncLib.DB.Indexing
{
    public enum IndexReason
    {
        ToIndex = 0,
        IndexError
    }
}
