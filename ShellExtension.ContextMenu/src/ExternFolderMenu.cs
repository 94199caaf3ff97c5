/*
 * Offers a folder-sync entry on directories that belong to no workspace. The menu appears only if
 * all of these hold: the app's process is running, the first item is not on a network drive, the
 * database setting AllowFolderSync is on, the import setting from policy or database is on, and no
 * selected path overlaps a mount point. A click sends a CreateDirectory event for the first
 * selected path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;



using BelnoZo.Branding;
using SharpShell.Attributes;
using ShellExtension.Logger;
using ShellExtension.Data;
using ShellExtension.Base;

namespace ShellExtension.ContextMenu {
	[ComVisible(true)]
	[COMServerAssociation(AssociationType.Directory)]
	public class ExternFolderMenu : Contextmenu
	{
		protected override string Query {
			get { return @"SELECT * FROM Workspace WHERE {0} LIKE Workspace.MountPoint ||'%' OR Workspace.MountPoint LIKE {0} ||'%' LIMIT 1;"; }
		}


		protected override ContextMenuStrip CreateMenu() {
			var folderSync = MenuItemFactory.CreateDirectory;
			folderSync.Click += this.CreateDirectory_Click;

			var menu = new ContextMenuStrip
			{
				Items =
				{
					MenuItemFactory.Seperator,
					folderSync,
					MenuItemFactory.Seperator
				}
			};

			return menu;
		}

		protected override bool CanShowMenu()
		{
			bool rtn = true;

			// Matches on the start of the process name, so any process whose name begins with
			// AppExeName counts.
			if (!Process.GetProcesses().Any(p => p.ProcessName.StartsWith(BrandSettings.AppExeName)))
				return false;

			try {
				// Only the first selected item is checked. Its drive root comes from the folder
				// itself, or from a file's parent folder.
				var directory = (File.GetAttributes(SelectedItemPaths.First()) & FileAttributes.Directory) == FileAttributes.Directory ? new DirectoryInfo(SelectedItemPaths.First()).Root : new FileInfo(SelectedItemPaths.First()).Directory.Root;
				var drive = new DriveInfo(directory.FullName);
				if (drive.DriveType == DriveType.Network)
					return false;
			}
			catch (Exception e) {
				BRABERIALog.log($"Exception while checking path, is probably a network drive \n {e} ");
				return false;
			}

			using (var conn = CreateConnection())
			{
				conn.Open();
				try {
					using (var context = new System.Data.Linq.DataContext(conn)) {
						var shellSetting =
							context.ExecuteQuery<ShellSetting>(@"SELECT * FROM ShellSetting WHERE Name = 'AllowFolderSync'").SingleOrDefault();
						// A missing row or the exact string "False" hides the menu. Any other
						// value, including lower-case "false", lets it through.
						if (shellSetting == null || shellSetting.Value == bool.FalseString) {
							return false;
						}

						var regSetting = GetRegistryValue("EnableImportThisFolder");
						// A parseable policy value decides on its own: "False" sets rtn to false
						// and hides the menu whatever the database says. Otherwise the database
						// row EnableImportThisFolder must exist and not be "False".
						if (regSetting != null && bool.TryParse(regSetting, out var parsedRegSetting)) {
							rtn = parsedRegSetting;
						}
						else {
							shellSetting =
								context.ExecuteQuery<ShellSetting>(@"SELECT * FROM ShellSetting WHERE Name = 'EnableImportThisFolder'").SingleOrDefault();
							if (shellSetting == null || shellSetting.Value == bool.FalseString) {
								return false;
							}
						}
						
						foreach (var path in SelectedItemPaths.Select(p => Directory.Exists(p) || Path.GetPathRoot(p) == p ? p : Path.GetFullPath(p)).Distinct())
						{
							Path.GetPathRoot(path);
							// A path is rejected when it lies under, contains or equals any mount
							// point. All Workspace rows are read and tested in memory with
							// case-sensitive StartsWith.
							rtn = rtn && !context.ExecuteQuery<Workspace>(@"SELECT * FROM Workspace").Where(ws => path.StartsWith(ws.MountPoint) || ws.MountPoint.StartsWith(path) || ws.MountPoint == path).Any();
						}
					}
				}
				finally {
					// The finally also closes the connection on the early returns above.
					conn.Close();
				}

				
			}

			return rtn;
		}

		
	}
}
