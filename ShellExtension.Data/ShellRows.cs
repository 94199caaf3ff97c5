using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ShellExtension.Data
{
    // Written from their callers (037 ShellDataContextOSX, 066 DBWriter/ShellDataContext): rows of the shell
    // database. They raise PropertyChanged, by which ShellDataContextOSX records edits for SaveChanges.

    public abstract class ShellRow : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>A synced folder, by workspace name, with its status.</summary>
    public class Workspace : ShellRow
    {
        private string _name, _mountPoint;
        private Status _status;
        private bool _freshImport;

        public string Name { get => _name; set => Set(ref _name, value); }
        public string MountPoint { get => _mountPoint; set => Set(ref _mountPoint, value); }
        public Status WorkspaceStatus { get => _status; set => Set(ref _status, value); }
        public bool IsFreshImport { get => _freshImport; set => Set(ref _freshImport, value); }
    }

    /// <summary>The status of one path of a workspace.</summary>
    public class PathStatus : ShellRow
    {
        private string _workspaceId, _syncPath;
        private Status _status;

        public string WorkspaceID { get => _workspaceId; set => Set(ref _workspaceId, value); }
        public string SyncPath { get => _syncPath; set => Set(ref _syncPath, value); }
        public Status SyncPathStatus { get => _status; set => Set(ref _status, value); }
    }

    /// <summary>An ignore pattern of a workspace (empty WorkspaceID: of every workspace); equal by both values.</summary>
    public class Ignore : ShellRow
    {
        private string _workspaceId, _pattern;

        public Ignore()
        {
        }

        public Ignore(string workspaceId, string pattern)
        {
            _workspaceId = workspaceId;
            _pattern = pattern;
        }

        public string WorkspaceID { get => _workspaceId; set => Set(ref _workspaceId, value); }
        public string Pattern { get => _pattern; set => Set(ref _pattern, value); }

        public override bool Equals(object obj) => obj is Ignore other && WorkspaceID == other.WorkspaceID && Pattern == other.Pattern;

        public override int GetHashCode() => ((WorkspaceID ?? "").GetHashCode() * 397) ^ (Pattern ?? "").GetHashCode();
    }
}
