/*
 * One workspace's user ignore rule: its pattern, regex and Unison forms, its two types and an
 * active flag.
 */
using System;

namespace Ignores {
	public interface IUserIgnore {

		Guid ID { get; }

		Guid WorkspaceID { get; }

		bool Active { get; }

		string Pattern { get; }

		string GetRegexPattern();

		string GetUnisonPattern();

		void SetActive(bool pActive);

		UserIgnoreType UserIgnoreType { get; }

		UnisonIgnoreType UnisonIgnoreType { get; }

	}
}
