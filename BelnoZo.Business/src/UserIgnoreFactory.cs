/*
 * Keeps a per-workspace cache of user ignore rules and answers lookups by scanning it from the
 * end, so newer entries come first. AddToIgnoreList and RemoveFromIgnoreList take an absolute path
 * on disk. They find its workspace with WorkspaceFactory, make the path relative to that
 * workspace's local replica root, drop a trailing separator, and then add or delete the pattern,
 * plus a "dir\*" wildcard for folders. The delete-by-workspace methods clear both the cache and
 * the UserIgnoreTable rows.
 */
namespace BelnoZo.Business
{
	using System.Collections.Generic;
	using System.IO;

	using BelnoZo.Data;

	using Utilities;

	public class UserIgnoreFactory : CachedFactory<UserIgnore>, IUserIgnoreFactory
	{
		/// <summary>
		/// Shared instance, created on the first getInstance call and reused after that.
		/// </summary>
		public static IUserIgnoreFactory _objFactory;

		public static IUserIgnoreFactory getInstance()
		{
			if (_objFactory == null)
			{
				_objFactory = new UserIgnoreFactory();
			}
			return _objFactory;
		}

		/// <summary>
		/// Fetched from the WorkspaceFactory singleton on each access instead of being stored in a
		/// field.
		/// </summary>
		private WorkspaceFactory WorkspaceFactory
		{
			get { return BelnoZo.Business.WorkspaceFactory.getInstance(); }
		}

		public List<UserIgnore> getActiveForWorkspace(Workspace objWorkspace)
		{
			var l = new List<UserIgnore>();
			// The scan runs backwards, so the result lists the cached rules in reverse order,
			// newest first.
			for (int nIndex = CachedObjects.Count - 1; nIndex >= 0; nIndex--)
			{
				var o = CachedObjects[nIndex];

				if (o.WorkspaceID.Equals(objWorkspace.ID) && o.Active)
				{
					l.Add(o);
				}
			}
			return l;
		}

		/// <summary>
		/// All four of workspace, ignore type, pattern type and exact pattern must match; if
		/// several do, the entry cached last is returned.
		/// </summary>
		public UserIgnore get(Workspace objWs, UserIgnoreType pType, UnisonIgnoreType pPatternType, string pPattern)
		{
			for (int nIndex = CachedObjects.Count - 1; nIndex >= 0; nIndex--)
			{
				var o = CachedObjects[nIndex];

				if (o.WorkspaceID.Equals(objWs.ID) && o.Type == pType && o.UnisonType == pPatternType && o.Pattern == pPattern)
				{
					return o;
				}
			}
			return null;
		}

		/// <summary>
		/// An unknown workspace name gives an empty list, not null.
		/// </summary>
		public List<UserIgnore> getActiveForWorkspace(string pWorkspaceName)
		{
			var l = new List<UserIgnore>();
			var objWorkspace = WorkspaceFactory.getByName(pWorkspaceName);

			if (objWorkspace != null)
			{
				l = getActiveForWorkspace(objWorkspace);
			}

			return l;
		}

		public void deleteByWorkspace(Workspace objWorkspace)
		{
			// The loop runs backwards so RemoveAt does not shift elements that are still to be
			// checked.
			for (int nIndex = CachedObjects.Count - 1; nIndex >= 0; nIndex--)
			{
				if (CachedObjects[nIndex].WorkspaceID.Equals(objWorkspace.ID))
				{
					CachedObjects.RemoveAt(nIndex);
				}
			}

			// Only the cache and the table are cleared here; unlike deleteByWorkspaceAndType, no
			// delete notification is raised.
			UserIgnoreTable.getInstance().deleteByWorkspaceID(objWorkspace.ID);
		}

		public List<UserIgnore> getByWorkspaceAndType(Workspace pWorkspace, UserIgnoreType pType)
		{
			var l = new List<UserIgnore>();
			for (int nIndex = CachedObjects.Count - 1; nIndex >= 0; nIndex--)
			{
				var o = CachedObjects[nIndex];

				if (o.WorkspaceID.Equals(pWorkspace.ID) && o.Type == pType)
				{
					l.Add(o);
				}
			}
			return l;
		}

		public void deleteByWorkspaceAndType(Workspace pWorkspace, UserIgnoreType pType)
		{
			var cursor = CachedObjects.Count - 1;
			var l = new List<UserIgnore>();
			// Matching rules are collected while they are removed, so listeners get a single
			// notification with all of them.
			for (int nIndex = cursor; nIndex >= 0; nIndex--)
			{
				if (CachedObjects[nIndex].WorkspaceID.Equals(pWorkspace.ID) && CachedObjects[nIndex].Type == pType)
				{
					l.Add(CachedObjects[nIndex]);
					CachedObjects.RemoveAt(nIndex);
				}
			}

			if (l.Count > 0)
			{
				onObjectsDeleted(l);
			}

			// The table is filtered by the enum name of the type, for example QuickIgnore.
			UserIgnoreTable.getInstance().deleteByTypeAndWorkspaceID(pType.ToString(), pWorkspace.ID);
		}

		public List<UserIgnore> getByWorkspace(Workspace objWorkspace)
		{
			var l = new List<UserIgnore>();
			for (int nIndex = CachedObjects.Count - 1; nIndex >= 0; nIndex--)
			{
				var o = CachedObjects[nIndex];

				if (o.WorkspaceID.Equals(objWorkspace.ID))
				{
					l.Add(o);
				}
			}
			return l;
		}

		public UserIgnore getByPatternAndWorkspace(string strPattern, Workspace objWorkspace)
		{
			for (int nIndex = CachedObjects.Count - 1; nIndex >= 0; nIndex--)
			{
				var o = CachedObjects[nIndex];

				// Matches on pattern text alone, whatever the rule's type, pattern type or active
				// flag.
				if (o.WorkspaceID.Equals(objWorkspace.ID) && o.Pattern.Equals(strPattern))
				{
					return o;
				}
			}
			return null;
		}


		/// <summary>
		/// The path must exist on disk, because the attribute check throws otherwise. For a folder,
		/// both "dir" and "dir\*" are stored, so the folder and its contents are ignored.
		/// </summary>
		public void AddToIgnoreList(string strPattern, UserIgnoreType pType)
		{
			strPattern = strPattern.Trim();
			// This has to run before the path is made relative, because the attributes are read
			// from the full path on disk.
			var isDir = CheckIfDirectory(strPattern);
			var ws = GetWorkspaceByPath(strPattern);
			strPattern = GetRelativePath(strPattern, ws);
			// A trailing separator is removed so that "a\b\" and "a\b" store the same pattern.
			strPattern = strPattern.EndsWith(Path.DirectorySeparatorChar.ToString()) || strPattern.EndsWith("/")
				? strPattern.Substring(0, strPattern.Length - 1)
				: strPattern;

			if (isDir)
			{
				// Duplicate patterns within the workspace are skipped.
				if (!IgnoreExists(strPattern, getByWorkspace(ws)))
				{
					AddPathToIgnoreList(strPattern, ws);
				}
			}
			// Worked case: a folder pattern "a\b" ends in no separator after the trim above, so
			// this branch gives "a\b\*" on Windows.
			if (isDir && (!strPattern.EndsWith(Path.DirectorySeparatorChar.ToString()) || !strPattern.EndsWith("/")))
			{
				strPattern = string.Format("{0}{1}*", strPattern, Path.DirectorySeparatorChar);
			}
			else if (isDir && (strPattern.EndsWith(Path.DirectorySeparatorChar.ToString()) || strPattern.EndsWith("/")))
			{
				strPattern = string.Format("{0}*", strPattern);
			}

			// For a file this adds the relative path itself; for a folder it adds the wildcard
			// entry built above.
			if (!IgnoreExists(strPattern, getByWorkspace(ws)))
			{
				AddPathToIgnoreList(strPattern, ws);
			}
		}


		public void RemoveFromIgnoreList(string strPattern)
		{
			strPattern = strPattern.Trim();
			var isDir = CheckIfDirectory(strPattern);
			var ws = GetWorkspaceByPath(strPattern);
			strPattern = GetRelativePath(strPattern, ws);
			// The same normalisation as in AddToIgnoreList, so the computed patterns match the
			// stored ones.
			strPattern = strPattern.EndsWith(Path.DirectorySeparatorChar.ToString()) || strPattern.EndsWith("/")
				? strPattern.Substring(0, strPattern.Length - 1)
				: strPattern;

			// Removes the exact entry, and for a folder the "dir\*" entry as well, mirroring
			// AddToIgnoreList.
			Delete(getByPatternAndWorkspace(strPattern, ws));
			if (isDir && (!strPattern.EndsWith(Path.DirectorySeparatorChar.ToString()) || !strPattern.EndsWith("/")))
			{
				strPattern = string.Format("{0}{1}*", strPattern, Path.DirectorySeparatorChar);
			}
			else if (isDir && (strPattern.EndsWith(Path.DirectorySeparatorChar.ToString()) || strPattern.EndsWith("/")))
			{
				strPattern = string.Format("{0}*", strPattern);
			}

			// Only folders have the extra wildcard entry, so only for them is a second delete
			// attempted.
			if (isDir)
			{
				Delete(getByPatternAndWorkspace(strPattern, ws));
			}
		}

		/// <summary>
		/// Exact, case-sensitive string comparison; type and active state are not considered.
		/// </summary>
		private static bool IgnoreExists(string pNewIgnorePattern, List<UserIgnore> pIgnores)
		{
			foreach (var existingIgnore in pIgnores)
			{
				if (existingIgnore.Pattern == pNewIgnorePattern)
				{
					return true;
				}
			}
			return false;
		}

		private static Workspace GetWorkspaceByPath(string path)
		{
			return WorkspaceFactory.getInstance().getByPath(path);
		}

		/// <summary>
		/// Strips the local replica root and any leading slashes, e.g. root "C:\W" and "C:\W\a\b"
		/// give "a\b".
		/// </summary>
		private static string GetRelativePath(string pPath, Workspace pWorkspace)
		{
			var lr = LocalReplicaFactory.getInstance().getByWorkspace(pWorkspace);
			// A path outside the replica root keeps its full text, and only its leading slashes
			// are stripped below.
			if (pPath.StartsWith(lr.CurrentPath))
			{
				pPath = pPath.Remove(0, lr.CurrentPath.Length);
				pPath = pPath.Trim();
			}

			// Both slash styles are removed, and whitespace is trimmed after each removal so that
			// a space cannot hide another leading slash.
			while (pPath.StartsWith("/") || pPath.StartsWith(@"\"))
			{
				pPath = pPath.Remove(0, 1);
				pPath = pPath.Trim();
			}

			return pPath;
		}

		private static bool CheckIfDirectory(string pPath)
		{
			return (File.GetAttributes(pPath) & FileAttributes.Directory) == FileAttributes.Directory;
		}

		/// <summary>
		/// Every entry added here is an active QuickIgnore of type Path.
		/// </summary>
		private void AddPathToIgnoreList(string path, Workspace ws)
		{
			var strList = new List<UserIgnore>();
			var uio = this.Create();
			uio.Active = true;
			uio.Pattern = path;
			uio.Type = UserIgnoreType.QuickIgnore;
			uio.UnisonType = UnisonIgnoreType.Path;
			uio.WorkspaceID = ws.ID;
			strList.Add(uio);
			// The new rule is handed to Update as a one-element list, through the same list
			// overload used for batches.
			Update(strList);
		}
	}
}
