/*
 * Contract for a workspace's permission set, grouped by relative path. Queries take a
 * SearchOptions value, defaulting to BestMatch, which chooses between an exact path entry, the
 * path or its nearest ancestor, or a strict ancestor. Other members add, remove and clean up
 * permissions and update account login or dirty state.
 */
using System;
using System.Collections.Generic;
using IO.Path;
using SyncLib.DB;

namespace AccessControl.Path
{
	public interface IPathPermissions
	{
		AddOrUpdateResult AddOrUpdatePermission(Guid accountID, IPermission permission);
		void AddPermission(Guid accountID, IPermission permission);
		bool HasPermissionForPath(IRelativePath path, SearchOptions options = SearchOptions.BestMatch);
		PermissionInfo GetPermissionForPath(IRelativePath path, SearchOptions options = SearchOptions.BestMatch);
		bool HasPermissions();
		bool HasChildPermissionForPath(IRelativePath path);
		IEnumerable<PermissionInfo> GetChildPermissionForPath(IRelativePath path);
		bool AllowEmail2Folder(IRelativePath path, SearchOptions options = SearchOptions.BestMatch);
		bool AllowFolderLink(IRelativePath path, SearchOptions options = SearchOptions.BestMatch);
		bool AllowInvite(IRelativePath path, SearchOptions options = SearchOptions.BestMatch);
		bool AllowWidget(IRelativePath path, SearchOptions options = SearchOptions.BestMatch);
		AccessType HighestAccessType(IRelativePath path, SearchOptions options = SearchOptions.BestMatch);
		AccountType HighestAccountType(IRelativePath path, SearchOptions options = SearchOptions.BestMatch);
		/// <summary>
		/// Read by AccessFilter.AddFilter to build filesystem rules, one pair per stored path.
		/// </summary>
		IEnumerable<System.Collections.Generic.KeyValuePair<IRelativePath, AccessType>> HighestAccessTypeForAllPaths();
		IEnumerable<IPermission> CleanUp();
		void Clear();
		void SetAccountsDirty(IEnumerable<Guid> accountIDs);
		/// <summary>
		/// In PathPermissions the removal is lazy and happens only while the returned sequence is
		/// enumerated.
		/// </summary>
		IEnumerable<PermissionInfo> RemoveAccount(Guid accountID);
		void RemovePermission(Guid accountID, IPermission permission);
		void SetAccountLoggedOnStatus(Guid accountID, bool status);
		void SetAccountLoggedOnStatus(IEnumerable<Guid> accountIDs, bool status);
		string ToVerboseString();
	}
}
