/*
 * Mirrors a workspace's path permissions onto filesystem access rules. AddFilter reads the highest
 * access type per stored path, turns each relative path into a full one, and sorts by relative
 * length so parents come before children. It then resets the rules applied earlier, and stores and
 * applies the new set in one batch under a lock. RemoveFilter resets every stored rule but keeps
 * the list, which the next AddFilter call replaces.
 */
using System.Collections.Generic;
using System.Linq;
using AccessControl.Path;
using IO.Filesystem;
using IO.Path;

namespace AccessControl.Access
{
	public class AccessFilter : IAccessFilter
	{
		/// <summary>
		/// Holds the rules currently applied so they can be reset later; the list is also the lock
		/// object for every change to it.
		/// </summary>
		private readonly List<AccessFilterInfo> workspaceAccessFilters = new List<AccessFilterInfo>();
		private readonly string workspaceName;
		private readonly IPathFactory pathFactory;
		private readonly IFilesystemAccessibility filesystemsAccessibility;

		public AccessFilter(string workspaceName, IPathFactory pathFactory, IFilesystemAccessibility filesystemsAccessibility)
		{
			this.workspaceName = workspaceName;
			this.pathFactory = pathFactory;
			this.filesystemsAccessibility = filesystemsAccessibility;
		}

		public void AddFilter(IPathPermissions pathPermissions)
		{
			var accessFilters = pathPermissions.HighestAccessTypeForAllPaths()
				.Select(p => new KeyValuePair<IPath, SyncLib.DB.AccessType>(pathFactory.CreateFromRelativePath(p.Key.Path), p.Value))
				.OrderBy(p => p.Key.Relative.Length)
				.Select(permission => new AccessFilterInfo { WorkspaceName = workspaceName, Path = permission.Key, Settings = permission.Value })
				.ToList();

			// Old rules are reset before the new set is applied, so paths absent from the new
			// permissions lose their rules.
			RemoveFilter();

			lock (workspaceAccessFilters)
			{
				workspaceAccessFilters.Clear();
				workspaceAccessFilters.AddRange(accessFilters);
				ApplyFilter(workspaceAccessFilters);
			}
		}

		public void RemoveFilter()
		{
			lock (workspaceAccessFilters)
			{
				workspaceAccessFilters.ForEach(detachFilter);
			}
		}

		private void ApplyFilter(AccessFilterInfo accessFilterInfo)
		{
			var filterPath = new PathAccessInfo(accessFilterInfo.Path, accessFilterInfo.Settings == SyncLib.DB.AccessType.Read);

			filesystemsAccessibility.SetAccessToPath(filterPath);
		}

		private void ApplyFilter(IEnumerable<AccessFilterInfo> pAccessFilterInfos)
		{
			var filterPaths = pAccessFilterInfos
				.Select(a =>
				{
					var canWrite = a.Settings == SyncLib.DB.AccessType.Read;
					return new PathAccessInfo(a.Path, canWrite);
				});

			filesystemsAccessibility.SetAccessToPaths(filterPaths);
		}

		private void detachFilter(AccessFilterInfo accessFilterInfo)
		{
			filesystemsAccessibility.ResetAccessToPath(accessFilterInfo.Path);
		}
	}
}
