/*
 * Keeps a workspace's permissions grouped per relative path in a concurrent dictionary, one
 * IPathPermission per path key, with the empty key standing for the root. Writers add, remove,
 * update login state and clean up entries. Readers resolve a queried path to a stored entry
 * through FindPath, using exact, best (the path or its nearest ancestor) or strict-parent
 * matching, and then ask that entry for access, account type or feature flags. A root entry whose
 * highest account type is Owner or Administrator short-circuits most queries to full rights.
 * Several results are lazy iterators, so their work runs only as the caller enumerates them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using IO.Helpers;
using IO.Path;
using SyncLib.DB;

namespace AccessControl.Path
{
	public class PathPermissions : IPathPermissions
	{
		/// <summary>
		/// Keyed by IRelativePath.Key; the empty string is the root entry read by IsRootOwner and
		/// by the root fallbacks in the path searches.
		/// </summary>
		private readonly ConcurrentDictionary<string, IPathPermission> pathPermissions = new ConcurrentDictionary<string, IPathPermission>();
		/// <summary>
		/// Turns stored key strings back into IRelativePath values, for child lookups and for the
		/// root path "".
		/// </summary>
		private readonly IRelativePathFactory pathFactory;

		public PathPermissions(IRelativePathFactory pathFactory)
		{
			this.pathFactory = pathFactory;
		}

		public void AddPermission(Guid accountID, IPermission permission)
		{
			AddOrUpdatePermission(accountID, permission);
		}

		/// <summary>
		/// Forwards the status to every stored path entry, so the cost grows with the number of
		/// paths.
		/// </summary>
		public void SetAccountLoggedOnStatus(Guid accountID, bool status)
		{
			foreach (var keyValue in pathPermissions)
			{
				keyValue.Value.SetAccountLoggedOnStatus(accountID, status);
			}
		}

		/// <summary>
		/// Repeats the single-account pass for each ID, so N IDs walk all entries N times.
		/// </summary>
		public void SetAccountLoggedOnStatus(IEnumerable<Guid> accountIDs, bool status)
		{
			foreach (Guid accountID in accountIDs)
			{
				SetAccountLoggedOnStatus(accountID, status);
			}
		}

		public AddOrUpdateResult AddOrUpdatePermission(Guid accountID, IPermission permission)
		{
			IPathPermission pathPermission;

			// TryGetValue still guards against another thread removing the entry between the two
			// calls; an existing entry handles the add or update itself.
			if (pathPermissions.ContainsKey(permission.Path.Key) &&
				pathPermissions.TryGetValue(permission.Path.Key, out pathPermission))
				return pathPermission.AddOrUpdatePermission(accountID, permission);

			// No entry yet: one is built and filled before it is published through GetOrAdd.
			pathPermission = new PathPermission(permission.Path);
			pathPermission.AddOrUpdatePermission(accountID, permission);

			// If another thread inserted the same key first, GetOrAdd returns that entry and the
			// one built here is dropped, so the permission is applied to the stored entry instead.
			var existingPermission = pathPermissions.GetOrAdd(permission.Path.Key, pathPermission);
			if (!ReferenceEquals(existingPermission, pathPermission))
				return existingPermission.AddOrUpdatePermission(accountID, permission);

			// Reached only when this call's entry was stored; the result of filling it above is
			// not used.
			return AddOrUpdateResult.GetAddResult(permission);
		}

		public void SetAccountsDirty(IEnumerable<Guid> accountIDs)
		{
			// Each entry receives the same accountIDs sequence object.
			foreach (var pathPermission in pathPermissions.Values)
			{
				pathPermission.SetAccountsDirty(accountIDs);
			}
		}

		/// <summary>
		/// Cleans up each path permission and removes those left empty. Returns the permissions that were cleaned up.
		/// </summary>
		public IEnumerable<IPermission> CleanUp()
		{
			var removedPermissions = new List<IPermission>();

			// The Where predicate has side effects: it cleans each entry, gathers the permissions
			// that entry returned, and selects the entry for removal when it is left empty.
			// Removing keys during this enumeration is allowed because ConcurrentDictionary
			// enumeration tolerates concurrent changes.
			foreach (var key in pathPermissions
				.Where(p =>
				{
					var removedAccounts = p.Value.CleanUp().ToList();
					if (removedAccounts.Count > 0) removedPermissions.AddRange(removedAccounts);

					return p.Value.IsEmpty;
				})
				.Select(p => p.Key))
			{
				// TryRemove just returns false if another thread already removed the key.
				pathPermissions.TryRemove(key, out _);
			}

			return removedPermissions;
		}

		public void RemovePermission(Guid accountID, IPermission permission)
		{
			IPathPermission pathPermission;

			if (pathPermissions.ContainsKey(permission.Path.Key) &&
				pathPermissions.TryGetValue(permission.Path.Key, out pathPermission))
			{
				pathPermission.RemovePermission(accountID, permission);

				// Drops the path entry once its last permission is gone, so HasPermissions and the
				// key scans no longer see it.
				if (pathPermission.IsEmpty) pathPermissions.TryRemove(permission.Path.Key, out _);
			}
		}

		public bool HasPermissions()
		{
			return pathPermissions.Count > 0;
		}

		public bool HasPermissionForPath(IRelativePath path, SearchOptions options = SearchOptions.BestMatch)
		{
			// A root Owner or Administrator has access everywhere, so no lookup is made.
			if (IsRootOwner()) return true;

			var (found, _) = FindPath(path, options);

			return found;
		}

		/// <summary>
		/// Gives the same result as HasPermissionForPath for the same arguments.
		/// </summary>
		public bool HasPermissions(IRelativePath path, SearchOptions options = SearchOptions.BestMatch)
		{
			if (IsRootOwner()) return true;

			var (found, _) = FindPath(path, options);

			return found;
		}

		public PermissionInfo GetPermissionForPath(IRelativePath path, SearchOptions options = SearchOptions.BestMatch)
		{
			// Any root entry wins regardless of the queried path or options, even when its account
			// type is neither Owner nor Administrator; only without one does the normal lookup
			// run.
			var rootPermissions = pathPermissions
				.Where(p => p.Key == "")
				.ToList();

			if (rootPermissions.Count > 0)
				return rootPermissions[0].Value.GetPermissioWithHighestAccountType();

			// When nothing matches, the answer comes from a fresh, unstored PathPermission for the
			// path.
			return GetMatchingPermissionPath(path, options).GetPermissioWithHighestAccountType();
		}

		public bool HasChildPermissionForPath(IRelativePath path)
		{
			// Both sides go through the same PathHelper normalization before the prefix test, as
			// in the other key scans.
			var containsKeyWithTrailingDirectorySeparator = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(path.Key);

			// Only keys longer than the queried key can be children; the first prefix match
			// returns true, so the descending order does not change the result.
			foreach (var key in pathPermissions
				.Where(kv => kv.Key.Length > path.Key.Length)
				.Select(kv => kv.Key)
				.OrderByDescending(k => k.Length))
			{
				if (PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(key).StartsWith(containsKeyWithTrailingDirectorySeparator)) return true;
			}

			return false;
		}

		/// <summary>
		/// Returns child permissions from path
		/// Example;
		/// Permssions:
		/// /path1/subpath1
		/// /path1/subpath1/subsubpath1/subsubpath2
		/// /path1/subpath2
		/// /path1/subpath2/subsubpath3/subsubpath3/subsubpath4
		/// /path2
		/// 
		/// Call with /path1 returns [/path1/subpath1/subsubpath1/subsubpath2, /path1/subpath2/subsubpath3/subsubpath3/subsubpath4]
		/// 
		/// Only returns lowest level child permissions 
		/// </summary>
		public IEnumerable<PermissionInfo> GetChildPermissionForPath(IRelativePath path)
		{
			// As an iterator, none of this runs until the caller starts enumerating; keys removed
			// before the final lookup are skipped.
			var containsKeyWithTrailingDirectorySeparator = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(path.Key);

			// Candidate descendants are keys longer than the queried one, tried longest first and
			// kept when they start with its normalized key.
			var containsPaths = pathPermissions
				.Where(kv => kv.Key.Length > path.Key.Length)
				.Select(kv => kv.Key)
				.OrderByDescending(k => k.Length);

			var keys = new List<string>();

			foreach (var key in containsPaths)
			{
				if (PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(key).StartsWith(containsKeyWithTrailingDirectorySeparator))
				{
					keys.Add(key);
				}
			}

			var prioritizedKeys = new List<IRelativePath>();

			foreach (var key in keys)
			{
				prioritizedKeys.Add(pathFactory.Create(key));
			}

			// Pruning the candidates to the lowest-level paths is left to
			// RelativePathPrioritizer.KeepDistinctRecursivePaths.
			prioritizedKeys = new RelativePathPrioritizer(pathFactory).KeepDistinctRecursivePaths(prioritizedKeys);

			foreach (var key in prioritizedKeys)
			{
				if (pathPermissions.ContainsKey(key.Key) && pathPermissions.TryGetValue(key.Key, out var item))
				{
					yield return item.GetPermissioWithHighestAccountType();
				}
			}
		}

		/// <summary>
		/// Root owners get every feature; otherwise the flag comes from the matched entry, or from
		/// an empty PathPermission when nothing matches. AllowFolderLink, AllowInvite and
		/// AllowEmail2Folder follow the same pattern.
		/// </summary>
		public bool AllowWidget(IRelativePath path, SearchOptions options = SearchOptions.BestMatch)
		{
			if (IsRootOwner()) return true;

			return GetMatchingPermissionPath(path, options).AllowWidget();
		}

		public bool AllowFolderLink(IRelativePath path, SearchOptions options = SearchOptions.BestMatch)
		{
			if (IsRootOwner()) return true;

			return GetMatchingPermissionPath(path, options).AllowFolderLink();
		}

		public bool AllowInvite(IRelativePath path, SearchOptions options = SearchOptions.BestMatch)
		{
			if (IsRootOwner()) return true;

			return GetMatchingPermissionPath(path, options).AllowInvite();
		}

		public bool AllowEmail2Folder(IRelativePath path, SearchOptions options = SearchOptions.BestMatch)
		{
			if (IsRootOwner()) return true;

			return GetMatchingPermissionPath(path, options).AllowEmail2Folder();
		}

		public AccountType HighestAccountType(IRelativePath path, SearchOptions options = SearchOptions.BestMatch)
		{
			// Short-circuits to Owner for a root Owner or Administrator, matching the
			// short-circuit in HighestAccessType.
			if (IsRootOwner()) return AccountType.Owner;

			return GetMatchingPermissionPath(path, options).HighestAccountType();
		}

		public AccessType HighestAccessType(IRelativePath path, SearchOptions options = SearchOptions.BestMatch)
		{
			// This check also makes the root lookups inside GetClosestPath and GetClosesParentPath
			// return Write for a root owner.
			if (IsRootOwner()) return AccessType.Write;

			return GetMatchingPermissionPath(path, options).HighestAccessType();
		}

		public IEnumerable<KeyValuePair<IRelativePath, AccessType>> HighestAccessTypeForAllPaths()
		{
			// A root owner yields a single root pair with Write instead of listing every entry; as
			// an iterator, this check runs only when enumeration starts.
			if (IsRootOwner())
			{
				yield return new KeyValuePair<IRelativePath, AccessType>(pathFactory.Create(""), AccessType.Write);
				yield break;
			}

			foreach (var pair in pathPermissions)
			{
				// Uses each entry's own Path rather than re-creating it from the dictionary key.
				yield return new KeyValuePair<IRelativePath, AccessType>(pair.Value.Path, pair.Value.HighestAccessType());
			}
		}

		/// <summary>
		/// Best match is the path's own entry or its nearest stored ancestor. Keys no longer than
		/// the path are tried longest first, so the deepest prefix wins; for example, with keys a/b
		/// (length 3), a (1) and "" (0), a/b is tested before a, and the root comes last.
		/// </summary>
		private (bool, string) GetClosestPath(IRelativePath path)
		{
			var containsKeyWithTrailingDirectorySeparator = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(path.Key);

			foreach (var key in pathPermissions
				.Where(kv => kv.Key.Length <= path.Key.Length)
				.Select(kv => kv.Key)
				.OrderByDescending(k => k.Length))
			{
				var keyWithTrailingDirectorySeparator = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(key);

				if (containsKeyWithTrailingDirectorySeparator.StartsWith(keyWithTrailingDirectorySeparator))
				{
					// The root key counts as a match for a non-root path only when the root
					// entry's exact access type is Write; otherwise the search reports not found.
					if (string.IsNullOrEmpty(key) && key != path.Key)
					{
						// ExactMatch keeps this call from re-entering GetClosestPath.
						var highestAccessTypeOfRoot = HighestAccessType(pathFactory.Create(""), SearchOptions.ExactMatch);

						if (highestAccessTypeOfRoot != AccessType.Write)
						{
							return (false, "");
						}

						return (true, "");
					}


					// A non-root match, including the path's own entry; also reached for the root
					// path itself when a root entry exists.
					return (true, key);
				}
			}

			// No stored key matched: the path still counts as found under the root when the root
			// lookup yields Write, for example for a root owner.
			if (HighestAccessType(pathFactory.Create(""), SearchOptions.ExactMatch) == AccessType.Write)
			{
				return (true, "");
			}

			return (false, "");
		}

		/// <summary>
		/// Works like GetClosestPath, but only strictly shorter keys are tried, so the path's own
		/// entry is never returned and only an ancestor or the root can match.
		/// </summary>
		private (bool, string) GetClosesParentPath(IRelativePath path)
		{
			var containsKeyWithTrailingDirectorySeparator = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(path.Key);

			foreach (var key in pathPermissions
				.Where(kv => kv.Key.Length < path.Key.Length)
				.Select(kv => kv.Key)
				.OrderByDescending(k => k.Length))
			{
				var keyWithTrailingDirectorySeparator = PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(key);

				if (containsKeyWithTrailingDirectorySeparator.StartsWith(keyWithTrailingDirectorySeparator))
				{
					if (string.IsNullOrEmpty(key) && key != path.Key)
					{
						var highestAccessTypeOfRoot = HighestAccessType(pathFactory.Create(""), SearchOptions.ExactMatch);

						if (highestAccessTypeOfRoot != AccessType.Write)
						{
							return (false, "");
						}

						return (true, "");
					}


					return (true, key);
				}
			}

			if (HighestAccessType(pathFactory.Create(""), SearchOptions.ExactMatch) == AccessType.Write)
			{
				return (true, "");
			}

			return (false, "");
		}

		/// <summary>
		/// Found only when the path's key is stored; there is no ancestor or root fallback.
		/// </summary>
		private (bool, string) GetExactPath(IRelativePath path)
		{
			var containsKey = path.Key;

			if (pathPermissions.ContainsKey(containsKey))
			{
				return (true, containsKey);
			}

			return (false, "");
		}

		/// <summary>
		/// Unknown option values fall back to the best-match search.
		/// </summary>
		private (bool, string) FindPath(IRelativePath path, SearchOptions options)
		{
			switch (options)
			{
				case SearchOptions.BestMatch:
					return GetClosestPath(path);

				case SearchOptions.ExactMatch:
					return GetExactPath(path);

				case SearchOptions.ClosestParent:
					return GetClosesParentPath(path);
			
				default:
					return GetClosestPath(path);
			}
		}

		/// <summary>
		/// When nothing is found, or the matched key was removed in between, a new PathPermission
		/// for the path is returned without being stored, so callers get that empty entry's
		/// answers.
		/// </summary>
		private IPathPermission GetMatchingPermissionPath(IRelativePath path, SearchOptions options)
		{
			var (found, matchingPath) = FindPath(path, options);
			if (!found) return new PathPermission(path);

			if (pathPermissions.ContainsKey(matchingPath) && pathPermissions.TryGetValue(matchingPath, out var pathPermission))
			{
				return pathPermission;
			}

			return new PathPermission(path);
		}

		/// <summary>
		/// Only the entry at key "" is checked; an Owner or Administrator there is treated by the
		/// public queries as having full rights on every path.
		/// </summary>
		private bool IsRootOwner()
		{
			var rootPermission = pathPermissions
				.Where(p => p.Key == "")
				.ToList();

			if (rootPermission.Count == 0) return false;

			var accountType = rootPermission[0].Value.HighestAccountType();

			return accountType == AccountType.Owner || accountType == AccountType.Administrator;
		}

		/// <summary>
		/// Runs lazily: accounts are removed only as the caller enumerates, and a result that is
		/// never enumerated removes nothing. Entries left empty stay stored until CleanUp.
		/// </summary>
		public IEnumerable<PermissionInfo> RemoveAccount(Guid accountID)
		{
			foreach (var pair in pathPermissions.Values)
			{
				if (pair.TryRemoveAccount(accountID, out var permission))
					yield return new PermissionInfo(permission);
			}
		}

		/// <summary>
		/// Drops all path entries, including the root, so IsRootOwner becomes false.
		/// </summary>
		public void Clear()
		{
			pathPermissions.Clear();
		}
		
		/// <summary>
		/// Builds one tab-indented line per entry, in dictionary enumeration order.
		/// </summary>
		public override string ToString()
		{
			string log = "PathPermissions:" + Environment.NewLine;

			foreach (var pathPermission in pathPermissions.Values)
				log += $"\t{pathPermission}{Environment.NewLine}";

			return log;
		}

		/// <summary>
		/// Same layout as ToString, using each entry's verbose form.
		/// </summary>
		public string ToVerboseString()
		{
			string log = "PathPermissions:" + Environment.NewLine;

			foreach (var pathPermission in pathPermissions.Values)
				log += $"\t{pathPermission.ToVerboseString()}{Environment.NewLine}";

			return log;
		}
	}
}
