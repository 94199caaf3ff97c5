namespace Ignores {
	/// <summary>
	/// Starts at 1, so default(FilterMode) is 0, which GetRegex treats as User.
	/// </summary>
	public enum FilterMode {
		System = 1,
		User = 2,
	}
}
