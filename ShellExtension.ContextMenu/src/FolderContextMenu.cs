/*
 * Supplies the Explorer context menu for folders. CanShowMenu opens the client's read-only
 * database, reads every Workspace row, and shows the menu only if each selected folder lies below
 * a mount point. CreateMenu then builds fresh items from MenuItemFactory and wires each one to a
 * base-class handler that sends an event to the client. Which ignore and resolve items appear
 * depends on the first folder's status.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SharpShell.Attributes;
using ShellExtension.Data;

namespace ShellExtension.ContextMenu {
	/// <summary>
	/// Menu for folders inside a workspace, never for the mount point itself.
	/// </summary>
	[ComVisible(true)]
	[COMServerAssociation(AssociationType.Directory)]
	public class FolderContextMenu : Contextmenu {
		protected override ContextMenuStrip CreateMenu() {
			ToolStripItem invite = MenuItemFactory.Invite;
			ToolStripItem getLink = MenuItemFactory.Getlink;
			ToolStripItem sendfolderLink = MenuItemFactory.Sendfolderlink;
			ToolStripItem resolve = MenuItemFactory.Resolve;
			ToolStripItem addIgnore = MenuItemFactory.AddIgnore;
			ToolStripItem removeIgnore = MenuItemFactory.RemoveIgnore;

			// Invite, get-link and send-link send one event per selected folder, while Resolve
			// sends only the first.
			invite.Click += (sender, args) => this.Invite_Click(sender, args);
			getLink.Click += (sender, args) => this.GetLink_Click(sender, args);
			sendfolderLink.Click += (sender, args) => this.SendFolderLink_Click(sender, args);
			resolve.Click += (sender, args) => this.Resolve_Click(sender, args);

			var menu = new ContextMenuStrip();
			menu.Items.Add(MenuItemFactory.Seperator);
			menu.Items.Add(invite);
			menu.Items.Add(getLink);
			menu.Items.Add(sendfolderLink);

			// Status is read twice here, and both reads see the first selected folder.
			if (CurrentStatus() == Status.OnServerNewerConflict)
				menu.Items.Add(resolve);

			// Exactly one of the two ignore items is added, and only that one is given a handler.
			if (CurrentStatus() != Status.Ignored) {
				addIgnore.Click += (sender, args) => this.AddIgnore_Click(sender, args);
				menu.Items.Add(addIgnore);
			}
			else {
				removeIgnore.Click += (sender, args) => this.RemoveIgnore_Click(sender, args);
				menu.Items.Add(removeIgnore);
			}

			menu.Items.Add(MenuItemFactory.Seperator);

			return menu;
		}


		/// <summary>
		/// Same containment rule as the file menu: strictly below a non-empty MountPoint, compared
		/// as a plain string prefix.
		/// </summary>
		protected override bool CanShowMenu() {
			var rtn = true;
			using (var conn = CreateConnection()) {
				conn.Open();
				foreach (var path in SelectedItemPaths.Select(p => Directory.Exists(p) || Path.GetPathRoot(p) == p ? p : Path.GetFullPath(p)).Distinct()) {
					Path.GetPathRoot(path);
					using (var context = new System.Data.Linq.DataContext(conn)) {
						// Example: MountPoint "D:\Sync" passes "D:\Sync\Docs" but not "D:\Sync"
						// itself. With no selected paths the loop never runs, so rtn stays true.
						rtn = rtn &&
							context.ExecuteQuery<Workspace>(@"SELECT * FROM Workspace").Where(
								ws => !string.IsNullOrEmpty(ws.MountPoint) && path.StartsWith(ws.MountPoint) && ws.MountPoint != path.ToString()).Any();
					}
				}

				conn.Close();
			}

			return rtn;
		}
	}
}
