/*
 * Declares a per-workspace store of ignore rules: user rules can be added, looked up, updated and
 * removed, system rules only read, each as objects or pattern strings, with events carrying the
 * affected user rules.
 */
using System;
using System.Collections.Generic;

namespace Ignores {

	public interface IIgnores {
		string WorkspaceName { get; }

		event EventHandler<UserIgnoresEventArgs> UserIgnoresAdded;

		event EventHandler<UserIgnoresEventArgs> UserIgnoresRemoved;

		event EventHandler<UserIgnoresEventArgs> UserIgnoresUpdated;

		/// <summary>
		/// Adds a new user ignore to the ignores
		/// </summary>
		IUserIgnore AddUserIgnore(string pPattern, UserIgnoreType pUserIgnoreType, UnisonIgnoreType pUnisonIgnoreType, bool pActive = true);

		IEnumerable<IUserIgnore> GetUserIgnores();

		IEnumerable<ISystemIgnore> GetSystemIgnores();

		IEnumerable<string> GetUserIgnorePatterns();

		IEnumerable<string> GetSystemIgnorePatterns();

		/// <summary>
		/// Returns whether a user rule with the given pattern was found, and hands that rule out
		/// through pUserIgnore.
		/// </summary>
		bool TryGetUserIgnore(string pPattern, out IUserIgnore pUserIgnore);

		bool RemoveUserIgnore(string pPattern);

		bool RemoveUserIgnore(Guid pID);

		bool RemoveUserIgnores(IEnumerable<IUserIgnore> pUserIgnores);

		IEnumerable<IUserIgnore> RemoveAllUserIgnores();

		bool UpdateUserIgnore(IUserIgnore pUserIgnore);

		void ForceNotification();
	}
}
