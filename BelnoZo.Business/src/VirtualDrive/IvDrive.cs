namespace BelnoZo.Business.VirtualDrive
{
    /// <summary>
    /// A virtual drive that holds the data of a workspace.
    /// </summary>
    public interface IvDrive
    {
        long Size { get; }
        bool Locked { get; }
        bool Corrupted { get; }
        string MountPoint { get; set; }
        string DataLocation { get; set; }
        string Label { get; set; }
        string Key { get; set; }
        bool Encrypted { get; set; }
        bool ReadOnly { get; set; }
        string IconPath { get; set; }
        /// <summary>
        /// Each lifecycle call returns a bool that callers should check for success.
        /// </summary>
        bool create();
        bool open();
        bool close();
        bool destroy();
        bool dataLocationExists();
    }
}
