/*
 * Tells whether an ignore rule is a system rule or a user rule.
 */
namespace Ignores {
	public enum IgnoreType {

		SystemIgnore = 0,

		UserIgnore = 1

	}
}
