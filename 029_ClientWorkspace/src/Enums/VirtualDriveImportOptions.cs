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
        SparseForMac
    }
}
