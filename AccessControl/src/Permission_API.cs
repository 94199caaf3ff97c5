/*
 * Builds the outcome of adding or updating a permission: PermissionInfo copies a permission's
 * path, IDs, access type and allow flags, and AddOrUpdateResult pairs one info with an
 * AddOrUpdateType and per-field update flags. Callers pick a static factory rather than setting
 * fields, and ChangeAccessType can alter an info in place before it is wrapped in an
 * access-changed result.
 */
using System;

using SyncLib;
using SyncLib.DB;

namespace AccessControl {
	/// <summary>
	/// As a struct, copying a result copies its flags, while Info still points to the same
	/// PermissionInfo.
	/// </summary>
	public struct AddOrUpdateResult {
		public AddOrUpdateType AddOrUpdate;
		/// <summary>
		/// These properties are false if AddOrUpdate is Added, but not if AddOrUpdate is Updated or Unchanged.
		/// </summary>
		public PermissionInfo Info;
		public bool AccessTypeUpdated,
			AccountTypeUpdated,
			AllowWidgetUpdated,
			AllowInviteUpdated,
			AllowFolderLinkUpdated,
			AllowEmail2FolderUpdated;
		/// <summary>
		/// Builds a new PermissionInfo from the permission, so the result holds the values read at
		/// this call.
		/// </summary>
		public static AddOrUpdateResult GetAddResult(IPermission permission) {
			return new AddOrUpdateResult(){
				AddOrUpdate = AddOrUpdateType.Added,
				Info = new PermissionInfo(permission),
				AccessTypeUpdated = false,
				AccountTypeUpdated = false,
				AllowWidgetUpdated = false,
				AllowInviteUpdated = false,
				AllowFolderLinkUpdated = false,
				AllowEmail2FolderUpdated = false
			};
		}
		public static AddOrUpdateResult GetUnchangedResult(IPermission permission) {
			return new AddOrUpdateResult(){
				AddOrUpdate = AddOrUpdateType.Unchanged,
				Info = new PermissionInfo(permission),
				AccessTypeUpdated = false,
				AccountTypeUpdated = false,
				AllowWidgetUpdated = false,
				AllowInviteUpdated = false,
				AllowFolderLinkUpdated = false,
				AllowEmail2FolderUpdated = false
			};
		}
		/// <summary>
		/// Stores the given info itself, not a copy, so later changes to it, such as through
		/// ChangeAccessType, show in this result.
		/// </summary>
		public static AddOrUpdateResult GetAddResult(PermissionInfo info) {
			return new AddOrUpdateResult(){
				AddOrUpdate = AddOrUpdateType.Added,
				Info = info,
				AccessTypeUpdated = false,
				AccountTypeUpdated = false,
				AllowWidgetUpdated = false,
				AllowInviteUpdated = false,
				AllowFolderLinkUpdated = false,
				AllowEmail2FolderUpdated = false
			};
		}
		public static AddOrUpdateResult GetUnchangedResult(PermissionInfo info) {
			return new AddOrUpdateResult(){
				AddOrUpdate = AddOrUpdateType.Unchanged,
				Info = info,
				AccessTypeUpdated = false,
				AccountTypeUpdated = false,
				AllowWidgetUpdated = false,
				AllowInviteUpdated = false,
				AllowFolderLinkUpdated = false,
				AllowEmail2FolderUpdated = false
			};
		}
		/// <summary>
		/// The only factory that sets an update flag; AddOrUpdate stays Unchanged, so callers
		/// detect the access change by AccessTypeUpdated alone.
		/// </summary>
		public static AddOrUpdateResult GetAccessChangedResult(PermissionInfo info) {
			return new AddOrUpdateResult(){
				AddOrUpdate = AddOrUpdateType.Unchanged,
				Info = info,
				AccessTypeUpdated = true,
				AccountTypeUpdated = false,
				AllowWidgetUpdated = false,
				AllowInviteUpdated = false,
				AllowFolderLinkUpdated = false,
				AllowEmail2FolderUpdated = false
			};
		}
	}

	public class PermissionInfo {
		public IPermission Permission;
		public IO.Path.IRelativePath Path { get; internal set; }
		public AccessType AccessType { get; internal set; }
		public bool AllowWidget { get; internal set; }
		public bool AllowInvite { get; internal set; }
		public bool AllowFolderLink { get; internal set; }
		public bool AllowEmail2Folder { get; internal set; }
		/// <summary>
		/// Stays true only after the parameterless constructor, which leaves Path and Permission
		/// null, both IDs Guid.Empty and AccountType Remote.
		/// </summary>
		public bool IsEmpty { get; internal set; } = true;
		public Guid AccountID { get; internal set; } = Guid.Empty;
		public Guid WorkspaceID { get; internal set; } = Guid.Empty;
		public AccountType AccountType { get; internal set; } = AccountType.Remote;
		public PermissionInfo() { }
		/// <summary>
		/// Each property keeps the value read here, while the Permission field keeps the reference
		/// itself.
		/// </summary>
		public PermissionInfo(IPermission permission) {
			IsEmpty = false;
			Permission = permission;
			Path = permission.Path;
			AccountID = permission.AccountID;
			WorkspaceID = permission.WorkspaceID;
			AccessType = permission.AccessType;
			AccountType = permission.AccountType;
			AllowWidget = permission.AllowWidget;
			AllowInvite = permission.AllowInvite;
			AllowFolderLink = permission.AllowFolderLink;
			AllowEmail2Folder = permission.AllowEmail2Folder;
		}
		/// <summary>
		/// Changes this info and returns the same instance for chaining; Permission is not touched,
		/// so its AccessType can then differ from this one.
		/// </summary>
		internal PermissionInfo ChangeAccessType(AccessType accessType) {
			AccessType = accessType;
			return this;
		}
	}
}
