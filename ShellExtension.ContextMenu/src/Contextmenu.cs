/*
 * Base class for the shell context menus. It opens a read-only SQLite database in a configuration
 * folder, which comes either from a policy registry value or from local application data. The menu
 * shows only when every selected path matches a Workspace query that subclasses can replace. The
 * shared click handlers turn a menu choice into context events, one per selected path or one for
 * the first path only. MenuItemFactory delivers those events, and subclasses build the menus and
 * attach these handlers to their items.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SharpShell.SharpContextMenu;
using Microsoft.Data.Sqlite;
using System.Data.Common;
using ShellExtension.Data;
using Microsoft.Win32;
using BelnoZo.Branding;
using ShellExtension.Logger;

namespace ShellExtension.ContextMenu {
	public abstract class Contextmenu : SharpContextMenu {
		/// <summary>
		/// {0} becomes a parameter holding the path. A row matches only when the path lies strictly
		/// below a mount point: mount point D:\Work matches D:\Work\a.txt through the pattern
		/// D:\Work\%, but does not match D:\Work itself.
		/// </summary>
		protected virtual string Query {
			get { return @"SELECT * FROM Workspace WHERE {0} LIKE Workspace.MountPoint ||'\%' AND {0} != Workspace.MountPoint LIMIT 1;"; }
		}

		/// <summary>
		/// A non-blank policy value ConfigLocation wins. Otherwise the folder named after the app
		/// in local application data is used.
		/// </summary>
		private static string ConfigDir {
			get {
				return GetRegistryValue("ConfigLocation") ??
					   Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), BrandSettings.AppName);
			}
		}

		private static string DataSource {
			get { return Path.Combine(ConfigDir, "shell.db"); }
		}

		/// <summary>
		/// Tries the policy key under the current user first, then under the local machine. For one
		/// specific AppName it also tries a second fixed policy path in both hives. A missing or
		/// blank value, or any exception, yields null. Otherwise environment variables are
		/// expanded, so %LOCALAPPDATA%\X comes back as a full path.
		/// </summary>
		protected static string GetRegistryValue(string sName) {
			try {
				var key = Registry.CurrentUser.OpenSubKey($@"Software\Policies\{BrandSettings.PolicyRegPath}");
				if (key == null || key.GetValue(sName) == null)
					key = Registry.LocalMachine.OpenSubKey($@"Software\Policies\{BrandSettings.PolicyRegPath}");

				if (BrandSettings.AppName == "Fabrikam CloudDrive") {
					if (key == null || key.GetValue(sName) == null)
						key = Registry.CurrentUser.OpenSubKey($@"Software\Policies\{@"Fabrikam\CloudDrive"}");
					if (key == null || key.GetValue(sName) == null)
						key = Registry.LocalMachine.OpenSubKey($@"Software\Policies\{@"Fabrikam\CloudDrive"}");
				}

				if (key != null) {
					var value = key.GetValue(sName);
					if (value != null) {
						var sValue = value.ToString();
						if (!string.IsNullOrWhiteSpace(sValue))
							return Environment.ExpandEnvironmentVariables(sValue);
					}
				}
			}
			catch (Exception) {
			}

			return null;
		}

		/// <summary>
		/// The connection is read-only and is returned unopened; callers open and dispose it.
		/// </summary>
		protected SqliteConnection CreateConnection() {
			return new SqliteConnection { ConnectionString = new SqliteConnectionStringBuilder { DataSource = DataSource, Mode = SqliteOpenMode.ReadOnly }.ConnectionString };
		}

		/// <summary>
		/// Sends only the first selected path, or null when nothing is selected.
		/// </summary>
		protected void CreateDirectory_Click(object sender, EventArgs e) {
			MenuItemFactory.SendContextEvent(ContextEventType.CreateDirectory, SelectedItemPaths.FirstOrDefault());
		}

		protected void SyncNow_Click(object sender, EventArgs e) {
			foreach (var path in this.SelectedItemPaths) {
				MenuItemFactory.SendContextEvent(ContextEventType.SyncNow, path);
			}
		}

		protected void Disconnect_Click(object sender, EventArgs e) {
			foreach (var path in this.SelectedItemPaths) {
				MenuItemFactory.SendContextEvent(ContextEventType.Disconnect, path);
			}
		}

		protected void Connect_Click(object sender, EventArgs e) {
			foreach (var path in this.SelectedItemPaths) {
				MenuItemFactory.SendContextEvent(ContextEventType.Connect, path);
			}
		}

		/// <summary>
		/// Sends only the first selected path; First throws when the selection is empty.
		/// </summary>
		protected void Resolve_Click(object sender, EventArgs e) {
			MenuItemFactory.SendContextEvent(ContextEventType.SyncProblemHandler, SelectedItemPaths.First());
		}

		protected void GetLink_Click(object sender, EventArgs e) {
			foreach (var item in this.SelectedItemPaths) {
				MenuItemFactory.SendContextEvent(ContextEventType.GetLink, item);
			}
		}

		protected void SendFolderLink_Click(object sender, EventArgs e) {
			foreach (var item in this.SelectedItemPaths) {
				MenuItemFactory.SendContextEvent(ContextEventType.Link, item);
			}
		}

		/// <summary>
		/// Sends the same Link event type as SendFolderLink_Click.
		/// </summary>
		protected void SendPrideRia_Click(object sender, EventArgs e) {
			foreach (var item in this.SelectedItemPaths) {
				MenuItemFactory.SendContextEvent(ContextEventType.Link, item);
			}
		}

		protected void Invite_Click(object sender, EventArgs e) {
			foreach (var item in this.SelectedItemPaths) {
				MenuItemFactory.SendContextEvent(ContextEventType.Invite, item);
			}
		}

		protected void AddIgnore_Click(object sender, EventArgs e) {
			foreach (var item in this.SelectedItemPaths) {
				MenuItemFactory.SendContextEvent(ContextEventType.AddIgnore, item);
			}
		}

		protected void RemoveIgnore_Click(object sender, EventArgs e) {
			foreach (var item in this.SelectedItemPaths) {
				MenuItemFactory.SendContextEvent(ContextEventType.RemoveIgnore, item);
			}
		}

		protected void Lock_Click(object sender, EventArgs e) {
			foreach (var item in this.SelectedItemPaths) {
				MenuItemFactory.SendContextEvent(ContextEventType.Lock, item);
			}
		}

		protected void Unlock_Click(object sender, EventArgs e) {
			foreach (var item in this.SelectedItemPaths) {
				MenuItemFactory.SendContextEvent(ContextEventType.UnLock, item);
			}
		}

		/// <summary>
		/// Only the first selected path is asked, so a mixed selection is judged by its first item.
		/// </summary>
		protected Status CurrentStatus() {
			return ShellExtension.Base.Overlaybase.GetPathStatus(this.SelectedItemPaths.First());
		}

		/// <summary>
		/// Directories and drive roots are kept as given, other paths are expanded to full paths,
		/// and duplicates are dropped. Every remaining path must match Query for the menu to show.
		/// An empty selection leaves rtn true.
		/// </summary>
		protected override bool CanShowMenu() {
			var rtn = true;
			using (var conn = CreateConnection()) {
				conn.Open();
				foreach (var path in SelectedItemPaths.Select(p => Directory.Exists(p) || Path.GetPathRoot(p) == p ? p : Path.GetFullPath(p)).Distinct()) {
					Path.GetPathRoot(path);
					using (var context = new System.Data.Linq.DataContext(conn)) {
						// Once rtn is false, && skips the remaining queries, though the loop still
						// runs to its end.
						rtn = rtn &&
							context.ExecuteQuery<Workspace>(Query, path).Any();
					}
				}

				conn.Close();
			}

			return rtn;
		}
	}
}
