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
		// Added: names 007 (SyncLib.Client.Syncing) reports problems with (kinds of their own: callers read the names).
		Sync_Fail = 21, Sync_FileNameTooLong = 22, Local_InvalidCharacters = 23, Local_FileDoesntExist = 24,
		Local_Virus = 25, Sync_PermissionsDenied = 26, Local_FileLocked = 27, Local_IncompatibleCaseSenstivity = 28,
		CANNOT_STAGE_FILE_PATH_TOO_LONG = 30,
		CANNOT_STAGE_FILE_LOCKED_ON_CLIENT = 31, CANNOT_STAGE_FILE_DOESNT_EXIST = 32, CANNOT_STAGE_FILE_ACCESS_DENIED = 33,
		CANNOT_STAGE_FILE_GENERAL_FAILURE = 34, Local_RecycleBinFull = 35,
		CANNOT_STAGE_FILE_EXCEEDS_CONFIGURED_MAX_SYNC_FILE_SIZE = 36, CANNOT_STAGE_FILE_OUT_OF_SPACE_ON_DESTINATION = 37,
		CANNOT_STAGE_FILE_NO_SUCH_ROOT_NODE = 38, CANNOT_STAGE_FILE_NOT_AVAILABLE_ON_SERVER = 39,
		CANNOT_STAGE_FILE_WRONG_FILE_TYPE = 40, CANNOT_STAGE_FILE_NO_FILENAME = 41,
		// Older names the business layer (065 Unison handlers, NewSyncJob, SyncProblem) reports with: kinds of their own.
		AMBIGUOUS_FILE_NAME = 42, CHANGES_DURING_SYNC = 43, ConcurrencyErrorOnFile = 44, DirectoryNotEmptyOnDelete = 45,
		FILE_NAME_NOT_ALLOWED = 46, FILE_NAME_TOO_LONG = 47, RemotePathToLong = 48, FILE_OR_DIRECTORY_IS_LOCKED = 49,
		ItemLocked = 50, LOCKED_OR_DISAPPEARED = 51, FileChanged = 52, GENERIC_ERROR = 53, Other = 54, PERMISSION_DENIED = 55,
		READ_ONLY_ACCESS_ERROR = 56, VIRUS = 57, FailedToWriteDatabase = 58, IndexError = 59,
		// Added: names the presentation layer (068) reads (kinds of their own).
		AccessDenied = 60, DuplicateName = 61, FileAlreadyExists = 62, FileDeletedRemotely = 63, InvalidPathName = 64,
		TooLongPathname = 66,
	}
}
