namespace Ignores {
	/// <summary>
	/// Sets whether Unison matches the pattern against the name, the path, or as a regex.
	/// </summary>
	public enum UnisonIgnoreType {

		Name = 0,

		Path = 1,

		Regex = 2,
		// Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
		WHOLE_ENTITY = Path
	}
}
