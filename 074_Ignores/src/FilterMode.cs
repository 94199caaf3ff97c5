namespace Ignores {
	/// <summary>
	/// Starts at 1, so default(FilterMode) is 0, which GetRegex treats as User.
	/// </summary>
	public enum FilterMode {
		System = 1,
		User = 2,
		// Used by 027 Delete: every rule, system and user (the user regex holds both).
		KeepAllRuleses = 3,
		// What the vault's offline scan (062) filters with: like User, both lists.
		Synchronize = KeepAllRuleses,
	}
}
