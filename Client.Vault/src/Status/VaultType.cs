namespace Client.Vault.Status
{
    /// <summary>
    /// Kind of vault. None means no kind has been given.
    /// </summary>
    public enum VaultType
    {
        None,
        Directory,
        // Kinds the workspace code (029) gives its vaults.
        Mounted,
        EsPersonal,
        EsFolderSync
    }
}
