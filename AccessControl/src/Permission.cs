using System;
using DB.Models;
using IO.Path;
using SyncLib.DB;

namespace AccessControl
{
	/// <summary>
	/// Base of the stored permissions (ClientPermission): the values of one grant, merged in place
	/// by Update. Written from its users; the tree has none.
	/// </summary>
	public abstract class Permission : IPermission
	{
		public string ID { get; set; }
		public IRelativePath Path { get; set; }
		public Guid AccountID { get; set; }
		public Guid WorkspaceID { get; set; }
		public AccessType AccessType { get; set; }
		public AccountType AccountType { get; set; }
		public bool AllowWidget { get; set; }
		public bool AllowInvite { get; set; }
		public bool AllowFolderLink { get; set; }
		public bool AllowEmail2Folder { get; set; }

		public abstract IEntity ToEntity();

		/// <summary>
		/// Takes over the other grant's levels and flags (this one keeps its ID, account and path),
		/// reporting Updated with the changed flags, or Unchanged.
		/// </summary>
		public virtual AddOrUpdateResult Update(IPermission permission)
		{
			var result = new AddOrUpdateResult
			{
				AccessTypeUpdated = AccessType != permission.AccessType,
				AccountTypeUpdated = AccountType != permission.AccountType,
				AllowWidgetUpdated = AllowWidget != permission.AllowWidget,
				AllowInviteUpdated = AllowInvite != permission.AllowInvite,
				AllowFolderLinkUpdated = AllowFolderLink != permission.AllowFolderLink,
				AllowEmail2FolderUpdated = AllowEmail2Folder != permission.AllowEmail2Folder
			};
			if (!(result.AccessTypeUpdated || result.AccountTypeUpdated || result.AllowWidgetUpdated
				|| result.AllowInviteUpdated || result.AllowFolderLinkUpdated || result.AllowEmail2FolderUpdated))
				return AddOrUpdateResult.GetUnchangedResult(this);

			AccessType = permission.AccessType;
			AccountType = permission.AccountType;
			AllowWidget = permission.AllowWidget;
			AllowInvite = permission.AllowInvite;
			AllowFolderLink = permission.AllowFolderLink;
			AllowEmail2Folder = permission.AllowEmail2Folder;
			result.AddOrUpdate = AddOrUpdateType.Updated;
			result.Info = new PermissionInfo(this);
			return result;
		}

		public override string ToString() => $"{Path?.Path}: {AccessType} ({AccountType})";

		public string ToVerboseString() =>
			$"{ID} account {AccountID} workspace {WorkspaceID} {this} widget {AllowWidget} invite {AllowInvite} folderlink {AllowFolderLink} email2folder {AllowEmail2Folder}";
	}
}
