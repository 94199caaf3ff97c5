using System;
using System.Collections.Generic;
using System.Linq;

using BelnoZo.Business.Syncing;

using Utilities;
using log4net;

namespace BelnoZo.Business {
	/// <summary>
	/// structure Object to work with by updating the access filters
	/// </summary>
	public class AccessFilterObject {
		/// <summary>
		/// the actual workspace
		/// </summary>
		public Workspace Workspace { get; set; }

		/// <summary>
		/// the path in relation to the workspace (starting with the workspace path)
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// the access permissions for this path
		/// </summary>
		public WorkspaceAccessType Settings { get; set; }
	}

	/// <summary>
	/// manages active Workspaces and their Access Filters 
	/// </summary>
	public class AccessFilter {
		/// <summary>
		/// dictionary holding the active paths associated with their workspace ID
		/// </summary>
		private Dictionary<Guid, List<AccessFilterObject>> _activeWorkspacesDic;

		private static readonly ILog log = LogManager.GetLogger(typeof (AccessFilter));

		static AccessFilter() {
			Instance = new AccessFilter();
		}
		
		public static AccessFilter Instance { get; private set; }

		/// <summary>
		/// private constructor for singleton pattern
		/// </summary>
		private AccessFilter() {
			_activeWorkspacesDic = new Dictionary<Guid, List<AccessFilterObject>>();

			PermissionFactory.getInstance().ObjectsUpdated += AccessFilter_ObjectsUpdated;
			PermissionFactory.getInstance().ObjectsDeleted += AccessFilter_ObjectsDeleted;
			PermissionFactory.getInstance().AllObjectsDeleted += AccessFilter_AllObjectsDeleted;
		}

		/// <summary>
		/// handles the event after all objects were deleted
		/// </summary>
		private void AccessFilter_AllObjectsDeleted() {
			// Each active workspace drops all its filters and rebuilds them from the highest
			// permissions of its workspace, so a filter for a deleted permission never stays
			// applied.
			foreach (Guid wsID in _activeWorkspacesDic.Keys) {
				Workspace objWs = WorkspaceFactory.getInstance().GetObject(wsID);
				// Filters are detached before the list is cleared; once cleared, the old paths can
				// no longer be reset.
				_activeWorkspacesDic[wsID].ForEach(detachFilter);
				_activeWorkspacesDic[wsID].Clear();
				// Shorter paths come first, so a parent folder gets its access set before its
				// subfolders, and a subfolder rule is applied after the rule it overrides.
				_activeWorkspacesDic[wsID]
					.AddRange(PermissionFactory.getInstance().getHighestPermissionsForWorkspace(objWs).OrderBy(p => p.Path.Length).Select(permission => new AccessFilterObject {
						Workspace = objWs,
						Path = string.Format("{0}{1}", permission.Path, permission.Path.EndsWith("/") ? "" : "/"),
						Settings = permission.AccessType
					}));
				_activeWorkspacesDic[objWs.ID].ForEach(applyFilter);
			}
		}

		/// <summary>
		/// handles the event after objects are deleted
		/// </summary>
		/// <param name="arrObjects">List of objects that were deleted</param>
		private void AccessFilter_ObjectsDeleted(List<Permission> arrObjects) {
			// Only workspaces that are active here and own at least one deleted permission are
			// rebuilt; a permission for an inactive workspace changes nothing.
			List<Guid> wsIDs = new List<Guid>(arrObjects.Select(p => p.WorkspaceID));
			// Several deleted permissions from one workspace still rebuild that workspace once,
			// because the loop runs over the dictionary keys.
			foreach (Guid wsID in _activeWorkspacesDic.Keys.Where(w => wsIDs.Contains(w))) {
				Workspace objWs = WorkspaceFactory.getInstance().GetObject(wsID);
				_activeWorkspacesDic[wsID].ForEach(detachFilter);
				_activeWorkspacesDic[wsID].Clear();
				_activeWorkspacesDic[wsID]
					.AddRange(PermissionFactory.getInstance().getHighestPermissionsForWorkspace(objWs).OrderBy(p => p.Path.Length).Select(permission => new AccessFilterObject {
						Workspace = objWs,
						Path = string.Format("{0}{1}", permission.Path, permission.Path.EndsWith("/") ? "" : "/"),
						Settings = permission.AccessType
					}));
				_activeWorkspacesDic[objWs.ID].ForEach(applyFilter);
			}
		}

		/// <summary>
		/// handles the event when permission objects are updated
		/// </summary>
		/// <param name="arrObjects">List of all objects that were updated</param>
		private void AccessFilter_ObjectsUpdated(List<Permission> arrObjects) {
			// Same rebuild as after a delete: detach, clear, reload the highest permissions
			// ordered by path length, then apply.
			List<Guid> wsIDs = new List<Guid>(arrObjects.Select(p => p.WorkspaceID));
			foreach (Guid wsID in _activeWorkspacesDic.Keys.Where(w => wsIDs.Contains(w))) {
				Workspace objWs = WorkspaceFactory.getInstance().GetObject(wsID);
				_activeWorkspacesDic[wsID].ForEach(detachFilter);
				_activeWorkspacesDic[wsID].Clear();
				_activeWorkspacesDic[wsID]
					.AddRange(PermissionFactory.getInstance().getHighestPermissionsForWorkspace(objWs).OrderBy(p => p.Path.Length).Select(permission => new AccessFilterObject {
						Workspace = objWs,
						Path = string.Format("{0}{1}", permission.Path, permission.Path.EndsWith("/") ? "" : "/"),
						Settings = permission.AccessType
					}));
				_activeWorkspacesDic[objWs.ID].ForEach(applyFilter);
			}
		}

		/// <summary>
		/// Adds a workspace to the <see cref="AccessFilter"/> and applies the (if available existing) ACLs 
		/// </summary>
		/// <param name="objWs">the active <see cref="Workspace"/></param>
		public void addFilter(Workspace objWs) {
			// Assigning the key replaces any existing list without detaching it, so adding a
			// workspace that is already active leaves its old filters on disk.
			_activeWorkspacesDic[objWs.ID] = new List<AccessFilterObject>();

			// Unlike the rebuild handlers, this path also forces a leading slash, so "docs"
			// becomes "/docs/" and "/docs" becomes "/docs/".
			_activeWorkspacesDic[objWs.ID].AddRange(PermissionFactory.getInstance().getHighestPermissionsForWorkspace(objWs).OrderBy(p => p.Path.Length).Select(permission => new AccessFilterObject {
				Workspace = objWs,
				Path = string.Format("{0}{1}{2}", (permission.Path.StartsWith("/") ? "" : "/"), permission.Path, permission.Path.EndsWith("/") ? "" : "/"),
				Settings = permission.AccessType
			}));
			_activeWorkspacesDic[objWs.ID].ForEach(applyFilter);
		}

		/// <summary>
		/// removes a filter for a deactivated <see cref="Workspace"/>
		/// </summary>
		/// <param name="objWs">the deactivated <see cref="Workspace"/></param>
		public void removeFilter(Workspace objWs) {
			// Removing a workspace that was never added is a no-op.
			if (_activeWorkspacesDic.ContainsKey(objWs.ID)) {
				_activeWorkspacesDic[objWs.ID].ForEach(detachFilter);
				_activeWorkspacesDic.Remove(objWs.ID);
			}
		}

		/// <summary>
		/// applies the filter for the given <see cref="AccessFilterObject"/>
		/// </summary>
		/// <param name="objAF">the <see cref="AccessFilterObject"/></param>
		private void applyFilter(AccessFilterObject objAF) {
			ISyncSettings settings;
			// The executable name passed to setAccessToPath is taken from the platform's sync
			// settings.
			if (CurrentEnvironment.Platform == OSPlatform._Windows) {
				settings = new WinSyncSettings();
			}else {
				settings = new MacSyncSettings();
			}

			LocalReplica objReplica = LocalReplicaFactory.getInstance().getByWorkspace(objAF.Workspace);
			// On Mac an extra "/" is inserted between the replica path and the filter path; on
			// Windows the two are joined directly. Only ReadOnly permissions give true here; every
			// other access type gives false.
			FileSystem.setAccessToPath(String.Format("{0}{1}{2}", objReplica.CurrentPath, CurrentEnvironment.Platform == OSPlatform._Mac ? "/" : string.Empty, objAF.Path), System.IO.Path.GetFileName(settings.UnisonExe), objAF.Settings == WorkspaceAccessType.ReadOnly);
		}

		/// <summary>
		/// detachs the filter for the given <see cref="AccessFilterObject"/>
		/// </summary>
		/// <param name="objAF">the <see cref="AccessFilterObject"/></param>
		private void detachFilter(AccessFilterObject objAF) {
			LocalReplica objReplica = LocalReplicaFactory.getInstance().getByWorkspace(objAF.Workspace);
			// The path must be built exactly as in applyFilter so the reset hits the same folder.
			FileSystem.resetAccessToPath(String.Format("{0}{1}{2}", objReplica.CurrentPath, CurrentEnvironment.Platform == OSPlatform._Mac ? "/" : string.Empty, objAF.Path));
		}
	}
}
