namespace DB.Client {
    /// <summary>
    /// These names are very similar to the names in the server side
    /// application (App.NetDocs.Server), however, when speaking to the
    /// server ***don't pass this enum directly*** as it may get clever
    /// and transform the value in serialization in ways you don't intend.
    /// Access Entity().VirtualDriveValue to get the string you intend to
    /// send.
    /// </summary>
    public enum VirtualDriveType {
        /// <summary>
        /// The first value, which an uninitialised field takes by default.
        /// </summary>
        AutoDetect,
        /// <summary>
        /// This is an unencrypted local path.
        /// </summary>
        Directory,

        /// <summary>
        /// Obsolete; no one should be using a type of this value
        /// </summary>
        EncFS,

        /// <summary>
        /// This is a local encrypted path based upon SolFS.
        /// </summary>
        SolFS,

        /// <summary>
        /// Acts like SolFS of full version # 5
        /// </summary>
        SolFSV5,

        /// <summary>
        /// Virtual drive that works on Mac filesystem
        /// </summary>
        SolFSForMac,

        /// <summary>
        /// Virtual drive that works through the windows webdav provider
        /// </summary>
        WebDAV,

        /// <summary>
        /// Sparse version for Mac
        /// </summary>
        SparseForMac,

        // Kinds the workspace code (029) reads: a mounted drive, a folder kept in sync.
        Mounted,
        EFolderSync
    }
}
