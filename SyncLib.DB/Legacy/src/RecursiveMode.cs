/*
 * Recursion modes, stored by Event as their name and defaulting to None.
 */
namespace SyncLib.DB
{
    public enum RecursiveMode
    {
        None,
        Folder,
        RootFolder,
    }
}
