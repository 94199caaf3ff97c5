namespace Client.Workspace.Enums
{
    /// <summary>
    /// Vault formats a virtual drive import can use; AutoDetect leaves the choice to detection.
    /// </summary>
    public enum VirtualDriveImportOptions
    {
        AutoDetect,
        Directory,
        EncFS,
        SolFS,
        SolFSV5,
        SolFSForMac,
        WebDAV,
        SparseForMac,
        // Added: names the business layer (065, 064) stores, parses and switches on; kinds of their own.
        Auto, SparseImageDrive, SparseImage, SafetySync, WindowsOnDemandFilesystem, ArchiveReadOnly, Unknown,
        // Added: names the presentation layer (068) stores and switches on; kinds of their own, but for WebDAV's spelling.
        CreateEmptyIfNotExists, DRIVE_NOT_CACHED, ExistingImage, FOLDER_SYNC_REPLICA, MacSparseImage,
        SYNCED_FOLDER, VDR_NOVDRIVE, VDR_VDRIVE, VDR_VDRIVEALTERED, VDR_VDRIVEREADONLY, VDR_VDRIVEREADONLYALTERED,
        WEB_DRIVE, WebDav = WebDAV,
        ActiveDirectory = Directory, // the synced folder 068 imports (WorkspaceTask.setupDirectory) is the Directory drive vDriveFactory makes
        None = Unknown // no type stored yet: what 065 LocalReplica reads then is the type 068 WorkspaceTask.setup auto-detects
    }
}
