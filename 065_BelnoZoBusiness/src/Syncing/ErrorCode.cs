namespace BelnoZo.Business.Syncing
{
    /// <summary>
    /// Sync failures reported through IHandlerCallback.onError.
    /// </summary>
    public enum ErrorCode
    {
        DiskQuotaExceeded,
        ErrorCreatingDirectory,
        LocalFileNameTooLong,
        RemoteFileNameTooLong,
        DuplicateFileNames
    }
}
