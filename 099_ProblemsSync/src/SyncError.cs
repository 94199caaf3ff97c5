namespace Problems.Sync
{
	/// <summary>
	/// Values are numbered explicitly, so existing numbers should stay fixed when adding causes.
	/// </summary>
	public enum SyncError
	{
		CaseSensitivity = 0,
		Conflict = 1,
		InvalidCharacters = 2,
		LocalPermissionDenied = 3,
		RemotePermissionDenied = 4,
		PathTooLong = 5,
		Unknown = 6,
		Virus = 7,
		ChangesMadeWhileSyncing = 8,
		MessageError = 9,
		Locked = 10,
		TempFileCouldNotBeDeleted = 11,
		FileContentDifferent = 12,
		FileNotFound = 13,
		NodeNotFound = 14,
		DirectoryNotEmpty = 15,
		QuotaExceeded = 16,
		Invalid = 17,
		Renaming = 18,
		CouldNotBeRetrieved = 19,
		AutoresolvedConflictRename = 20,
		// Added: names 007 (SyncLib.Client.Syncing) reports problems with. Where a name means a kind above it is that
		// kind; the rest are kinds of their own.
		Sync_Fail = Unknown, Sync_FileNameTooLong = PathTooLong, Local_InvalidCharacters = InvalidCharacters,
		Local_FileDoesntExist = FileNotFound, Local_Virus = Virus, Sync_PermissionsDenied = RemotePermissionDenied,
		Local_FileLocked = Locked, Local_IncompatibleCaseSenstivity = CaseSensitivity,
		Sync_AccountStorageQuotaExceededLocally = QuotaExceeded, CANNOT_STAGE_FILE_PATH_TOO_LONG = PathTooLong,
		CANNOT_STAGE_FILE_LOCKED_ON_CLIENT = Locked, CANNOT_STAGE_FILE_DOESNT_EXIST = FileNotFound,
		CANNOT_STAGE_FILE_ACCESS_DENIED = LocalPermissionDenied, CANNOT_STAGE_FILE_GENERAL_FAILURE = Unknown,
		Local_RecycleBinFull = 21, CANNOT_STAGE_FILE_EXCEEDS_CONFIGURED_MAX_SYNC_FILE_SIZE = 22,
		CANNOT_STAGE_FILE_OUT_OF_SPACE_ON_DESTINATION = 23, CANNOT_STAGE_FILE_NO_SUCH_ROOT_NODE = 24,
		CANNOT_STAGE_FILE_NOT_AVAILABLE_ON_SERVER = 25, CANNOT_STAGE_FILE_WRONG_FILE_TYPE = 26, CANNOT_STAGE_FILE_NO_FILENAME = 27,
		// Older names the business layer (065 Unison handlers, NewSyncJob, SyncProblem) uses for the same kinds.
		AMBIGUOUS_FILE_NAME = CaseSensitivity, CHANGES_DURING_SYNC = ChangesMadeWhileSyncing, ConcurrencyErrorOnFile = Conflict,
		DirectoryNotEmptyOnDelete = DirectoryNotEmpty, FILE_NAME_NOT_ALLOWED = InvalidCharacters, FILE_NAME_TOO_LONG = PathTooLong,
		RemotePathToLong = PathTooLong, FILE_OR_DIRECTORY_IS_LOCKED = Locked, ItemLocked = Locked, LOCKED_OR_DISAPPEARED = Locked,
		FileChanged = FileContentDifferent, GENERIC_ERROR = Unknown, Other = Unknown, PERMISSION_DENIED = LocalPermissionDenied,
		READ_ONLY_ACCESS_ERROR = RemotePermissionDenied, VIRUS = Virus,
		FailedToWriteDatabase = 28, IndexError = 29,
		// Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
		AccessDenied = 100, DuplicateName, FileAlreadyExists, FileDeletedRemotely, InvalidPathName,
		QUOTA_EXCEEDED = QuotaExceeded, TooLongPathname = PathTooLong
	}
}
