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
		AutoresolvedConflictRename = 20
	}
}
