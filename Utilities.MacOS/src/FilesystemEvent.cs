using Utilities.Interfaces;

namespace Utilities.MacOS
{
    /// <summary>
    /// Written from its caller (054 FileSystemWatcher): one change the watcher reports, named by a replica event type
    /// ("New", "Deleted", "DataUpdated", "PropertiesUpdated", "SyncRename").
    /// </summary>
    public class FilesystemEvent : IFilesystemEvent
    {
        public FilesystemEvent(string pRelativePath, string pFullPath, string pEventType, bool pIsRenameCandidate = false)
        {
            RelativePath = pRelativePath;
            FullPath = pFullPath;
            EventTypeString = pEventType;
            IsRenameCandidate = pIsRenameCandidate;
        }

        public string EventTypeString { get; set; }
        public string RelativePath { get; set; }
        public string FullPath { get; set; }
        public bool IsRenameCandidate { get; set; }

        public override string ToString() => EventTypeString + " " + FullPath;
    }
}
