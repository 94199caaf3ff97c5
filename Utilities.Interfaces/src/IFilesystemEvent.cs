/*
 * A single file system change: its event type as text, relative and full paths, and a rename flag.
 */
namespace Utilities.Interfaces
{
    public interface IFilesystemEvent
    {

        string EventTypeString { get; set; }

        string RelativePath { get; set; }

        string FullPath { get; set; }

        bool IsRenameCandidate { get; set; }
    }
}
