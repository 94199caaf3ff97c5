/*
 * Builds the menu for files inside a workspace. Every selected path must start with a non-empty
 * mount point without equalling it. The entries depend on the sync status of the first selected
 * file. It toggles between ignore and unignore and between lock and unlock. A resolve entry
 * appears only for a server-newer conflict, and each shown entry's click goes to the matching base
 * handler.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SharpShell.Attributes;
using ShellExtension.Data;

namespace ShellExtension.ContextMenu {
	[ComVisible(true)]
	[COMServerAssociation(AssociationType.AllFiles)]
	public class FileContextMenu : Contextmenu {
		protected override ContextMenuStrip CreateMenu() {
			// Each factory property yields a fresh item, so handlers attached here belong only to
			// this menu.
			ToolStripItem sendLink = MenuItemFactory.Sendprideria;
			ToolStripItem getLink = MenuItemFactory.Getlink;
			ToolStripItem resolve = MenuItemFactory.Resolve;
			ToolStripItem addIgnore = MenuItemFactory.AddIgnore;
			ToolStripItem removeIgnore = MenuItemFactory.RemoveIgnore;
			ToolStripItem lockItem = MenuItemFactory.Lock;
			ToolStripItem unlockItem = MenuItemFactory.Unlock;

			sendLink.Click += (sender, args) => this.SendPrideRia_Click(sender, args);
			getLink.Click += (sender, args) => this.GetLink_Click(sender, args);
			resolve.Click += (sender, args) => this.Resolve_Click(sender, args);

			var menu = new ContextMenuStrip();
			menu.Items.Add(MenuItemFactory.Seperator);
			menu.Items.Add(sendLink);
			menu.Items.Add(getLink);

			// Read once and reused for the three choices below.
			var status = CurrentStatus();
			if (status == Status.OnServerNewerConflict)
				menu.Items.Add(resolve);

			// Exactly one of AddIgnore or RemoveIgnore is shown, and only the shown one gets a
			// handler.
			if (status != Status.Ignored) {
				addIgnore.Click += (sender, args) => this.AddIgnore_Click(sender, args);
				menu.Items.Add(addIgnore);
			}
			else {
				removeIgnore.Click += (sender, args) => this.RemoveIgnore_Click(sender, args);
				menu.Items.Add(removeIgnore);
			}

			if (status == Status.Locked) {
				unlockItem.Click += (sender, args) => this.Unlock_Click(sender, args);
				menu.Items.Add(unlockItem);
			}
			else {
				lockItem.Click += (sender, args) => this.Lock_Click(sender, args);
				menu.Items.Add(lockItem);
			}

			menu.Items.Add(MenuItemFactory.Seperator);
			return menu;
		}


		protected override bool CanShowMenu() {
			var rtn = true;
			using (var conn = CreateConnection()) {
				conn.Open();
				foreach (var path in SelectedItemPaths.Select(p => Directory.Exists(p) || Path.GetPathRoot(p) == p ? p : Path.GetFullPath(p)).Distinct()) {
					Path.GetPathRoot(path);
					using (var context = new System.Data.Linq.DataContext(conn)) {
						// Reads all Workspace rows for each path and filters them in memory. For
						// example, mount point C:\Sync accepts C:\Sync\a.txt but rejects C:\Sync
						// itself.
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
