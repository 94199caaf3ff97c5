/*
 * Context menu for drives and folders that are themselves workspace mount points. Each selected
 * path must equal a mount point exactly. The menu then offers Invite, plus SyncNow and Disconnect
 * for a connected workspace or Connect otherwise. Each click sends its event for every selected
 * path.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SharpShell.Attributes;
using ShellExtension.Data;

namespace ShellExtension.ContextMenu {
	[ComVisible(true)]
	[COMServerAssociation(AssociationType.Drive)]
	[COMServerAssociation(AssociationType.Directory)]
	public class RootContextMenu : Contextmenu {
		protected override string Query {
			// Exact match only: D:\Work matches mount point D:\Work, but D:\Work\sub does not.
			get { return @"SELECT * FROM Workspace WHERE {0} == Workspace.MountPoint LIMIT 1;"; }
		}

		/// <summary>
		/// A null workspace, or one whose status is UserDisconnected or NoConnection, counts as not
		/// connected.
		/// </summary>
		private bool IsConnected(Workspace ws) {
			if (ws == null)
				return false;
			return ws.WorkspaceStatus != Status.UserDisconnected && ws.WorkspaceStatus != Status.NoConnection;
		}


		protected override ContextMenuStrip CreateMenu() {
			Workspace selectedWorkspace = null;
			using (var conn = CreateConnection()) {
				conn.Open();
				// Here files map to their parent folder, unlike in CanShowMenu. Each pass
				// overwrites selectedWorkspace, so the last distinct path decides the connected
				// state.
				foreach (var path in SelectedItemPaths.Select(p => Directory.Exists(p) ? p : Path.GetDirectoryName(p)).Distinct())
				{
					using (var context = new System.Data.Linq.DataContext(conn))
					{
						selectedWorkspace = context.ExecuteQuery<Workspace>(Query, path).FirstOrDefault();
					}
				}

				conn.Close();
			}

			var inviteItem = MenuItemFactory.Invite;
			var connectItem = MenuItemFactory.Connect;
			var disconnectItem = MenuItemFactory.Disconnect;
			var syncNowItem = MenuItemFactory.SyncNow;

			inviteItem.Click += (sender, args) => this.Invite_Click(sender, args);
			connectItem.Click += (sender, args) => this.Connect_Click(sender, args);
			disconnectItem.Click += (sender, args) => this.Disconnect_Click(sender, args);
			syncNowItem.Click += (sender, args) => this.SyncNow_Click(sender, args);

			var menu = new ContextMenuStrip();
			menu.Items.Add(MenuItemFactory.Seperator);
			menu.Items.Add(inviteItem);
			
			// When connected, SyncNow and Disconnect are shown; otherwise only Connect.
			if (IsConnected(selectedWorkspace)) {
				menu.Items.Add(syncNowItem);
				menu.Items.Add(disconnectItem);
			}
			else {
				menu.Items.Add(connectItem);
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
