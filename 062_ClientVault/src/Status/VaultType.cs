namespace Client.Vault.Status
{
    /// <summary>
    /// Kind of vault. None means no kind has been given.
    /// </summary>
    public enum VaultType
    {
        None,
        Directory
    }
}
