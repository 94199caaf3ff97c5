/*
 * Holds every account's permission on a single relative path, stored by PathPermissions under that
 * path's key. It answers feature flags and the highest access or account type across those
 * accounts. It also tracks login and dirty state and reports when it is empty, so the owner can
 * drop it.
 */
using System;
using System.Collections.Generic;
using IO.Path;
using SyncLib.DB;

namespace AccessControl.Path
{
	public interface IPathPermission
	{
		int Count { get; }
		bool IsEmpty { get; }
		IRelativePath Path { get; }

		AddOrUpdateResult AddOrUpdatePermission(Guid accountID, IPermission permission);
		bool AllowEmail2Folder();
		bool AllowFolderLink();
		bool AllowInvite();
		bool AllowWidget();
		IEnumerable<IPermission> CleanUp();
		AccessType HighestAccessType();
		AccountType HighestAccountType();
		PermissionInfo GetPermissioWithHighestAccountType();
		void SetAccountsDirty(IEnumerable<Guid> accountIDs);
		void RemovePermission(Guid accountID, IPermission permission);
		bool TryRemoveAccount(Guid accountID, out IPermission permission);
		void SetAccountLoggedOnStatus(Guid accountID, bool status);
		string ToVerboseString();
	}
}
