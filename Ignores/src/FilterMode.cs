namespace Ignores {
	/// <summary>
	/// Starts at 1, so default(FilterMode) is 0, which GetRegex treats as User.
	/// </summary>
	public enum FilterMode {
		// Added: the name 048 ClientRemoteReplica gives the default (0), filtered as User.
		Default = 0,
		System = 1,
		User = 2,
		// Used by 027 Delete: every rule, system and user (the user regex holds both).
		KeepAllRuleses = 3,
		// What the vault's offline scan (062) filters with: every rule as well.
		Synchronize = KeepAllRuleses,
		// Names the business layer (065 sync jobs) filters with: the user rules, as any mode but System.
		Processing = User,
		Inclusive = User,
		// Added: what 048 ClientRemoteReplica filters child listings with; filtered as User.
		Children = 4,
		// Added: the modes 007 filters remote events (Include, RelativePath) and local events (Exclude) with; filtered as User.
		RelativePath = 5,
		Include = 6,
		Exclude = 7,
		// Added: the mode the presentation layer (068) filters with; filtered as User.
		ALLOW = 8,
	}
}
