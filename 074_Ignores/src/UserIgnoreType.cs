namespace Ignores {
	/// <summary>
	/// QuickIgnore is 0, so it is the default value of UserIgnoreType.
	/// </summary>
	public enum UserIgnoreType {

		QuickIgnore = 0,

		TempIgnore = 1

	}
}
