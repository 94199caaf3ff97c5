/*
 * Exposes one system ignore rule in two pattern forms, FSWatcherPattern and UnisonPattern.
 */
namespace Ignores {
	public interface ISystemIgnore {

		string FSWatcherPattern { get; }

		string UnisonPattern { get; }

	}
}
