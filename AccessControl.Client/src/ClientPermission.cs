using System;
using DB.Client.Entity;
using DB.Models;
using IO.Path;
using SyncLib.DB;

namespace AccessControl.Client
{
    public class ClientPermission : Permission
    {
        /// <summary>
        /// Every entity field is stored as text. Malformed IDs or enum names make the Guid and
        /// Enum.Parse calls throw, and Enum.Parse here matches names case-sensitively. The access is
        /// stored as the business layer names it (065 WorkspaceAccessType, any of its names).
        /// </summary>
        public ClientPermission(IRelativePathFactory pathFactory, DB.Client.Entity.Permission permissionEntity)
        {
            ID = permissionEntity.ID;
            Path = pathFactory.Create(permissionEntity.Path);
            AccountID = new Guid(permissionEntity.AccountID);
            WorkspaceID = new Guid(permissionEntity.WorkspaceID);
            AccessType = ToGrant(permissionEntity.AccessType);
            AccountType = (AccountType)Enum.Parse(typeof(AccountType), permissionEntity.Status);
            // An unreadable or null flag becomes false rather than failing the whole permission.
            if (!bool.TryParse(permissionEntity.AllowWidget, out var allowWidget))
            {
                allowWidget = false;
            }

            if (!bool.TryParse(permissionEntity.AllowInvite, out var allowInvite))
            {
                allowInvite = false;
            }

            if (!bool.TryParse(permissionEntity.AllowFolderLink, out var allowFolderLink))
            {
                allowFolderLink = false;
            }

            if (!bool.TryParse(permissionEntity.AllowEmail2Folder, out var allowEmail2Folder))
            {
                allowEmail2Folder = false;
            }

            AllowWidget = allowWidget;
            AllowInvite = allowInvite;
            AllowFolderLink = allowFolderLink;
            AllowEmail2Folder = allowEmail2Folder;
        }

        /// <summary>
        /// Writes back the same string forms the constructor parses (enum names, "True"/"False"),
        /// so a saved permission reloads unchanged.
        /// </summary>
        public override IEntity ToEntity()
        {
            var entity = new DB.Client.Entity.Permission
            {
                ID = ID,
                AccountID = AccountID.ToString(),
                WorkspaceID = WorkspaceID.ToString(),
                Path = Path.Path.ToString(),
                AllowWidget = AllowWidget.ToString(),
                AllowFolderLink = AllowFolderLink.ToString(),
                AllowInvite = AllowInvite.ToString(),
                AllowEmail2Folder = AllowEmail2Folder.ToString(),
                Status = ToStoredName(AccountType),
                AccessType = ToStoredName(AccessType)
            };

            return entity;
        }

        /// <summary>
        /// The grant a stored access name gives: write (Allow, which covers the children of a root grant), read, or none.
        /// </summary>
        private static AccessType ToGrant(string accessName)
        {
            switch (accessName)
            {
                case nameof(AccessType.ReadWrite): case "READ_WRITE": case "RW": case "WRITE":
                case "FullAccess": case "FULL": case "Owner": case "OWNER":
                    return AccessType.Allow;
                case nameof(AccessType.ReadOnly): case "READ": case nameof(AccessType.PreviewOnly):
                    return AccessType.Read;
                case nameof(AccessType.None):
                    return AccessType.Deny;
                default:
                    return (AccessType)Enum.Parse(typeof(AccessType), accessName);
            }
        }

        /// <summary>
        /// The name the business layer reads for a grant (Allow and Write share one value, whose ToString may give either).
        /// </summary>
        private static string ToStoredName(AccessType grant)
        {
            switch (grant)
            {
                case AccessType.Allow:
                    return nameof(AccessType.ReadWrite);
                case AccessType.Read:
                    return nameof(AccessType.ReadOnly);
                case AccessType.Deny:
                    return nameof(AccessType.None);
                default:
                    return grant.ToString();
            }
        }

        /// <summary>
        /// The name the business layer stores for an account kind (Owner, Guest and Admin have aliases, whose ToString may give either).
        /// </summary>
        private static string ToStoredName(AccountType accountType)
        {
            switch (accountType)
            {
                case AccountType.Owner:
                    return nameof(AccountType.Owner);
                case AccountType.Guest:
                    return nameof(AccountType.Guest);
                case AccountType.Admin:
                    return nameof(AccountType.Admin);
                default:
                    return accountType.ToString();
            }
        }
    }
}
