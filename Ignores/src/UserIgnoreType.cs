namespace Ignores {
	/// <summary>
	/// QuickIgnore is 0, so it is the default value of UserIgnoreType.
	/// </summary>
	public enum UserIgnoreType {

		QuickIgnore = 0,

		TempIgnore = 1,
		// Added: names the presentation layer (068) uses (aliases where the meaning is an existing member's).
		Temp = TempIgnore, FILE = QuickIgnore, ByUser = QuickIgnore, Standard = QuickIgnore
	}
}
