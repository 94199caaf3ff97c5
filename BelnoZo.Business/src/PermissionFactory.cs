/*
 * Answers permission queries for workspaces from the cached Permission collection. A path with no
 * exact entry is resolved by walking up its parent folders until one matches. Lookups turn
 * backslashes into forward slashes so stored RelativePath values compare equal whatever the
 * separator. The highest-permission queries use only entries held by accounts currently logged on
 * to the workspace. The XML import updates matching cached entries in place or builds new ones
 * through CreateNew.
 */
namespace BelnoZo.Business
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Xml;
	using System.Xml.Linq;

	using Logging;

	using DaldeNor;

	using Utilities;

	public class PermissionFactory : CachedFactory<Permission>, IPermissionFactory
	{
		private static IPermissionFactory _objFactory;

		private IAclFactory AclFactory
		{
			get { return BelnoZo.Business.AclFactory.getInstance(); }
		}

		private IAccountFactory AccountFactory
		{
			get { return BelnoZo.Business.AccountFactory.getInstance(); }
		}

		public static IPermissionFactory getInstance()
		{
			if (_objFactory == null)
			{
				_objFactory = new PermissionFactory();
			}
			return _objFactory;
		}

		/// <summary>
		/// For each distinct RelativePath held by logged-on accounts, this keeps the entry with the
		/// largest AccessType enum value. For example, two accounts with different access on "docs"
		/// yield only the entry with the larger value. Paths where no logged-on account has an
		/// entry are left out.
		/// </summary>
		public List<Permission> getHighestPermissionsForWorkspace(Workspace workspace)
		{
			var loggedOnAccounts = AccountFactory.getLoggedOnAccountsByWorkspace(workspace)
				.Select(acc => acc.ID);

			var permissionsOfLoggedOn = CachedObjects.Where(permission =>
				permission.WorkspaceID == workspace.ID && loggedOnAccounts.Contains(permission.AccountID));

			var result = new List<Permission>();

			foreach (var path in permissionsOfLoggedOn.Select(p => p.RelativePath).Distinct())
			{
				result.Add(permissionsOfLoggedOn.Where(p => p.RelativePath == path)
					.OrderByDescending(p => p.AccessType)
					.First());
			}

			return result;
		}

		public Permission getHighestPermissionsForWorkspace(Workspace workspace, string path)
		{
			try
			{
				if (path == null)
				{
					path = "";
				}
				path = path.Replace('\\', '/');

				var permission =
					getHighestPermissionsForWorkspace(workspace).FirstOrDefault(p => p.RelativePath == path);

				// Walks up one folder at a time. With an entry only on "docs",
				// "docs/reports/a.txt" is tried first, then "docs/reports", then "docs", which
				// matches. The walk stops at the empty path, or when GetDirectoryName returns null
				// or the same path. Any exception gives null.
				if (permission == null && !String.IsNullOrEmpty(path))
				{
					var directoryName = Path.GetDirectoryName(path);
					if (directoryName != null && !directoryName.Equals(path))
					{
						permission = getHighestPermissionsForWorkspace(workspace, directoryName);
					}
				}
				return permission;
			}
			catch
			{
				return null;
			}
		}

		public Permission getPermissionForAccountAndWorkspace(Account account, Workspace workspace, string path)
		{
			return getPermissionForAccountAndWorkspace(account.ID, workspace.ID, path);
		}

		public Permission getPermissionForAccountAndWorkspace(System.Guid accountID, System.Guid workspaceID, string path)
		{
			Permission permission = null;
			try
			{
				if (path != null)
				{
					path = path.Replace('\\', '/');
					// A leading slash is stripped here, so "/docs" and "docs" match the same
					// entry.
					path = path.StartsWith("/") ? path.Substring(1) : path;

					permission =
						CachedObjects.FirstOrDefault(
							p => p.AccountID == accountID && p.WorkspaceID == workspaceID && p.RelativePath == path);

					if (permission == null && !String.IsNullOrWhiteSpace(path))
					{
						// When GetDirectoryName returns null, the recursive call skips its lookup
						// and returns null.
						permission = getPermissionForAccountAndWorkspace(accountID, workspaceID, Path.GetDirectoryName(path));
					}
				}
			}
			catch
			{
			}
			return permission;
		}

		public List<Permission> getPermissionsForWorkspaceByAccesRight(Workspace workspace, WorkspaceAccessType accesType)
		{
			return new List<Permission>(
				CachedObjects.Where(p => p.WorkspaceID == workspace.ID && p.AccessType == accesType)
				);
		}

		public List<Permission> getPermissionsForWorkspaceAndAccount(Workspace workspace, Account account)
		{
			return new List<Permission>(
				CachedObjects.Where(p => p.WorkspaceID == workspace.ID && p.AccountID == account.ID)
				);
		}

		public Permission getPermissionForAccountAndWorkspace(Account account, Workspace workspace)
		{
			// The list is sorted first, so this returns the account's entry whose RelativePath
			// sorts first, such as the empty root path ahead of "docs".
			return CachedObjects.OrderBy(p => p.RelativePath)
				.FirstOrDefault(p => p.AccountID == account.ID && p.WorkspaceID == workspace.ID);
		}

		public void deleteByWorkspace(Workspace objWorkspace)
		{
			// ToList takes a snapshot of the matches, so Delete runs over a fixed list rather than
			// a live query of the cache.
			CachedObjects.Where(p => p.WorkspaceID == objWorkspace.ID).ToList().ForEach(Delete);
		}

		public void deleteByAccount(Account objAccount)
		{
			CachedObjects.Where(p => p.AccountID == objAccount.ID).ToList().ForEach(Delete);
		}

		public List<Permission> createFromApiXml(XmlNode pPermissionXmlNode, System.Guid workspaceID)
		{
			// Each direct child <Permission> element becomes one Permission. The List constructor
			// runs the projection at once.
			return new List<Permission>(
				XElement.Parse(pPermissionXmlNode.OuterXml)
					.Elements("Permission")
					.Select(
						ep => fromXML(ep, workspaceID)));
		}

		private Permission fromXML(XElement permissionElement, System.Guid workspaceID)
		{
			var objAccount = AccountFactory.getByEmail(permissionElement.Element("Email").Value);
			var path = permissionElement.Element("Path").Value.Replace('\\', '/');

			// An existing entry with the same workspace, path and account is updated in place;
			// otherwise CreateNew builds one.
			var permission = CachedObjects.FirstOrDefault(p => p.WorkspaceID == workspaceID && p.RelativePath == path && p.AccountID == objAccount.ID) ?? CreateNew(workspaceID, objAccount.ID, path);

			// Access is matched case-insensitively against WorkspaceAccessType names. A missing
			// child element, or a value that Enum.Parse or bool.Parse rejects, throws and aborts
			// the whole import.
			permission.AccessType = (WorkspaceAccessType)System.Enum.Parse(typeof(WorkspaceAccessType), permissionElement.Element("Access").Value, true);
			permission.AllowInvite = bool.Parse(permissionElement.Element("AllowInvite").Value);
			permission.AllowFolderLink = bool.Parse(permissionElement.Element("AllowFolderLink").Value);
			permission.AllowWidget = bool.Parse(permissionElement.Element("AllowWidget").Value);
			permission.AllowEmail2Folder = bool.Parse(permissionElement.Element("AllowEmail2Folder").Value);
			permission.Status = permissionElement.Element("Status").Value;

			return permission;
		}

		public Permission CreateNew(System.Guid workspaceID, System.Guid accountID, string path)
		{
			path = path.Replace('\\', '/');
			// The new object is filled with Status "None" and FromDatabase false, and it is not
			// passed to Update here.
			var permission = this.Create();
			permission.AccountID = accountID;
			permission.WorkspaceID = workspaceID;
			permission.RelativePath = path;
			permission.Status = "None";
			permission.FromDatabase = false;
			return permission;
		}
	}
}
