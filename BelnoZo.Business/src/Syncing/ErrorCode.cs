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
        DuplicateFileNames,
        // Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
        DISK_QUOTA_EXCEEDED = DiskQuotaExceeded, DUPLICATE_FILE_NAMES = DuplicateFileNames,
        ERROR_CREATING_DIRECTORY = ErrorCreatingDirectory, LOCAL_FILE_NAME_TOO_LONG = LocalFileNameTooLong,
        REMOTE_FILE_NAME_TOO_LONG = RemoteFileNameTooLong
    }
}
