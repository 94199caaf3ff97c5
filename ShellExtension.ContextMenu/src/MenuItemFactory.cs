/*
 * Central source of menu items and of the event channel. Each item property builds a new menu item
 * with localized text and the shared brand icon. SendContextEvent forwards click events to one
 * lazily created queue connector, which every menu in the process shares.
 */
using System.Windows.Forms;

using  ShellExtension.Logger;
using System.Drawing;
using ShellExtension.Data;
using ShellExtension.Base;

namespace ShellExtension.ContextMenu {
	public static class MenuItemFactory {
		/// <summary>
		/// Created on the first event sent. If queue setup fails, this instance stays inactive and
		/// is kept.
		/// </summary>
		private static MSMQContextConnector _connector;
		/// <summary>
		/// Loaded once when the class initializes and shared by every item.
		/// </summary>
		private static readonly Image _icon = ResourceProvider.GetBitmap(ResourceName.Brand);

		private static MSMQContextConnector Connector {
			get {
				if (_connector == null)
					_connector = new MSMQContextConnector();

				return _connector;
			}
		}

		public static void SendContextEvent(ContextEventType eventType, string path) {
			Connector.SendContextEvent(eventType, path);
		}

		private static Image Icon {
			get { return _icon; }
		}

		/// <summary>
		/// The localized FolderSync text is a format string whose {0} receives the app name.
		/// </summary>
		public static ToolStripItem CreateDirectory {
			get {
				return new ToolStripMenuItem(
					string.Format(Properties.LocalizedStrings.getString("FolderSync"), BelnoZo.Branding.BrandSettings.AppName), Icon);
			}
		}

		public static ToolStripItem Sendprideria {
			get { return new ToolStripMenuItem(Properties.LocalizedStrings.getString("SendPrideRia"), Icon); }
		}

		public static ToolStripItem Getlink {
			get { return new ToolStripMenuItem(Properties.LocalizedStrings.getString("GetLink"), Icon); }
		}

		public static ToolStripItem Invite {
			get { return new ToolStripMenuItem(Properties.LocalizedStrings.getString("Invite"), Icon); }
		}

		public static ToolStripItem Sendfolderlink {
			get { return new ToolStripMenuItem(Properties.LocalizedStrings.getString("SendFolderLink"), Icon); }
		}

		/// <summary>
		/// Shows the same SyncNow text as the SyncNow item; only the handler the caller attaches
		/// differs.
		/// </summary>
		public static ToolStripItem Connect {
			get { return new ToolStripMenuItem(Properties.LocalizedStrings.getString("SyncNow"), Icon); }
		}

		public static ToolStripItem Disconnect {
			get { return new ToolStripMenuItem(Properties.LocalizedStrings.getString("Disconnect"), Icon); }
		}

		public static ToolStripItem SyncNow {
			get { return new ToolStripMenuItem(Properties.LocalizedStrings.getString("SyncNow"), Icon); }
		}

		public static ToolStripItem Resolve {
			get { return new ToolStripMenuItem(Properties.LocalizedStrings.getString("Resolve"), Icon); }
		}

		public static ToolStripItem AddIgnore {
			get { return new ToolStripMenuItem(Properties.LocalizedStrings.getString("AddIgnore"), Icon); }
		}

		public static ToolStripItem RemoveIgnore {
			get { return new ToolStripMenuItem(Properties.LocalizedStrings.getString("RemoveIgnore"), Icon); }
		}

		public static ToolStripItem Lock {
			get { return new ToolStripMenuItem(Properties.LocalizedStrings.getString("Lock"), Icon); }
		}

		public static ToolStripItem Unlock {
			get { return new ToolStripMenuItem(Properties.LocalizedStrings.getString("Unlock"), Icon); }
		}

		/// <summary>
		/// A new separator on each call, because a ToolStripItem can belong to only one strip and
		/// menus add a separator at both ends.
		/// </summary>
		public static ToolStripItem Seperator {
			get { return new ToolStripSeparator(); }
		}
	}
}
