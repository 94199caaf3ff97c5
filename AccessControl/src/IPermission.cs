/*
 * One account's access to one workspace path: access and account type plus feature flags. It can
 * be turned into a database entity and updated from another permission.
 */
using System;
using DB.Models;
using IO.Path;
using SyncLib.DB;

namespace AccessControl
{
	public interface IPermission
	{
		string ID { get; }
		IRelativePath Path { get; }
		Guid AccountID { get; }
		Guid WorkspaceID { get; }

		AccessType AccessType { get; }
		AccountType AccountType { get; }

		bool AllowWidget { get; }
		bool AllowInvite { get; }
		bool AllowFolderLink { get; }
		bool AllowEmail2Folder { get; }

		IEntity ToEntity();
		AddOrUpdateResult Update(IPermission permission);
		string ToVerboseString();
	}
}
