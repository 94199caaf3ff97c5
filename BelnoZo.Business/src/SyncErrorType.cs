namespace BelnoZo.Business {
	/// <summary>
	/// The error reported from server by BackupErrorReportMessage has a status. This enum
	/// defines the possible values.
	/// </summary>
	public enum SyncErrorType {
			CaseSensitivity,
			Conflict,
			InvalidCharacters,
			LocalPermissionDenied,
			PathTooLong,
            Unknown,
			Virus,
			// Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
			TooManyChanges = 100, VirusDetected = Virus
	}
}
