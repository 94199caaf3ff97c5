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
        /// Enum.Parse calls throw, and Enum.Parse here matches names case-sensitively.
        /// </summary>
        public ClientPermission(IRelativePathFactory pathFactory, DB.Client.Entity.Permission permissionEntity)
        {
            ID = permissionEntity.ID;
            Path = pathFactory.Create(permissionEntity.Path);
            AccountID = new Guid(permissionEntity.AccountID);
            WorkspaceID = new Guid(permissionEntity.WorkspaceID);
            AccessType = (AccessType)Enum.Parse(typeof(AccessType), permissionEntity.AccessType);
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
                Status = AccountType.ToString(),
                AccessType = AccessType.ToString()
            };

            return entity;
        }
    }
}
