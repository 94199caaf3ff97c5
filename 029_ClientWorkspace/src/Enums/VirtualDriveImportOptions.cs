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
        Auto, SparseImageDrive, SparseImage, SafetySync, WindowsOnDemandFilesystem, ArchiveReadOnly, Unknown
    }
}
