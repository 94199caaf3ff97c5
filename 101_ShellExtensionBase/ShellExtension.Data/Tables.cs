namespace ShellExtension.Data
{
    /// <summary>A row of Workspace: a synced folder, by workspace name, with its status.</summary>
    public class Workspace
    {
        public string Name { get; set; }
        public string MountPoint { get; set; }
        public Status WorkspaceStatus { get; set; }
        public bool IsFreshImport { get; set; }
    }

    /// <summary>
    /// A row of Ignore: a regex over paths relative to the mount point. An empty or null WorkspaceID applies to every
    /// workspace. Two ignores are equal when workspace and pattern are.
    /// </summary>
    public class Ignore
    {
        public Ignore()
        {
        }

        public Ignore(string workspaceId, string pattern)
        {
            WorkspaceID = workspaceId;
            Pattern = pattern;
        }

        public string WorkspaceID { get; set; }
        public string Pattern { get; set; }

        public override bool Equals(object obj)
        {
            return obj is Ignore other && WorkspaceID == other.WorkspaceID && Pattern == other.Pattern;
        }

        public override int GetHashCode()
        {
            return ((WorkspaceID ?? "").GetHashCode() * 397) ^ (Pattern ?? "").GetHashCode();
        }
    }

    /// <summary>A row of PathStatus: the status of one path, relative to its workspace's mount point.</summary>
    public class PathStatus
    {
        public string WorkspaceID { get; set; }
        public string SyncPath { get; set; }
        public Status SyncPathStatus { get; set; }
    }
}
