namespace Ignores {
	/// <summary>
	/// Starts at 1, so default(FilterMode) is 0, which GetRegex treats as User.
	/// </summary>
	public enum FilterMode {
		System = 1,
		User = 2,
		// What the vault's offline scan (062) filters with: like User, both lists.
		Synchronize = 3,
	}
}
