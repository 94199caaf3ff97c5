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
		// Older names the business layer (065 Unison handlers, NewSyncJob, SyncProblem) uses for the same kinds.
		AMBIGUOUS_FILE_NAME = CaseSensitivity, CHANGES_DURING_SYNC = ChangesMadeWhileSyncing, ConcurrencyErrorOnFile = Conflict,
		DirectoryNotEmptyOnDelete = DirectoryNotEmpty, FILE_NAME_NOT_ALLOWED = InvalidCharacters, FILE_NAME_TOO_LONG = PathTooLong,
		RemotePathToLong = PathTooLong, FILE_OR_DIRECTORY_IS_LOCKED = Locked, ItemLocked = Locked, LOCKED_OR_DISAPPEARED = Locked,
		FileChanged = FileContentDifferent, GENERIC_ERROR = Unknown, Other = Unknown, PERMISSION_DENIED = LocalPermissionDenied,
		READ_ONLY_ACCESS_ERROR = RemotePermissionDenied, VIRUS = Virus,
		FailedToWriteDatabase = 21, IndexError = 22
	}
}
