/*
 * Drives the macOS menu-bar status item and dock icon and turns menu clicks into events for the
 * presentation layer. Show must run first: showMenulet creates the status item in si, sets the
 * tooltip and default icon, builds the menu, then raises load. The setters that change the menu's
 * content (quick ignores, accounts, exit-only mode) store the new value and rebuild the whole menu
 * from the fields through GetMenu. Click handlers only forward to whichever events have
 * subscribers and change no state themselves.
 */
using System;
using System.Collections.Generic;
using Logging;
using Foundation;
using AppKit;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Branding;
using CoreGraphics;

namespace BelnoZo.Presentation.macOS
{
    public class StatusIconController : IStatusIcon, IShowable
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(StatusIconController));
        /// <summary>
        /// When true, GetMenu builds a menu holding only the Quit item; it is set through
        /// SetExitOnly.
        /// </summary>
        private bool _blnExitOnly;
        /// <summary>
        /// Kept so showMenulet can put the version in the tooltip when the status item is created
        /// after SetVersion.
        /// </summary>
        public string _strVersion = string.Empty;

        /// <summary>
        /// Maps a workspace name to its ignore entries, with each entry name mapped to whether it
        /// is checked; it drives the Quick ignores submenu.
        /// </summary>
        private Dictionary<string, Dictionary<string, bool>> _dicQuickIgnores = new Dictionary<string, Dictionary<string, bool>>();
        /// <summary>
        /// The status item is created in showMenulet and stays null until Show runs, and the
        /// menu-rebuilding methods use it directly.
        /// </summary>
        private NSStatusItem si;
        /// <summary>
        /// Account e-mail addresses listed under the remove-account submenu; an empty list leaves
        /// out that submenu and its separator.
        /// </summary>
        private List<string> _accountEmails = new List<string>();

        public StatusIconController()
        {
        }
        public event ClickEventHandler doubleClicked;
        public event ClickEventHandler openClicked;
        public event ClickEventHandler exitClicked;
        public event ClickEventHandler optionClicked;
        public event genericEventHandler load;
        public event genericEventHandler<string> manageIgnoresClicked;
        public event genericEventHandler<string, string, bool> ignoresClicked;
        public event ClickEventHandler accountToLogOnLogOffClicked;
        public event ClickEventHandler syncAllClicked;
        public event genericEventHandler<string> removeAccountClicked;


        /// <summary>
        /// The parent menu's title is the workspace name set in GetQuickIgnoreMenu. The event
        /// therefore receives the workspace, the entry name and the checked state the item showed
        /// when clicked; the item's state is not toggled here.
        /// </summary>
        private void mnuIgnore_ActionEvent(object sender, EventArgs e)
        {
            NSMenuItem objItem = sender as NSMenuItem;
            if (ignoresClicked != null)
            {
                ignoresClicked.Invoke(objItem.Menu.Title, objItem.Title, objItem.State == NSCellStateValue.On);
            }
        }

        /// <summary>
        /// Fetches the icon named after the state's enum name, and an empty image is treated as
        /// missing and only logged, leaving both icons unchanged. The dock gets the full-size
        /// image, and a second fetched image is shrunk to 16 by 16 points for the status bar.
        /// </summary>
        public void updateIcon(GUIStatusIconState pState)
        {
            try
            {
                NSImage objImage = Icons.Instance.GetIcon(pState.ToString());
                if (objImage.Size.Height == 0 || objImage.Size.Width == 0)
                    throw new Exception("Cannot set dock image for state " + pState.ToString() + " -- image does not exist");
                NSApplication.SharedApplication.ApplicationIconImage = objImage;
                NSImage objStatusImage = Icons.Instance.GetIcon(pState.ToString());
                objStatusImage.Size = new CGSize(16, 16);
                si.Image = objStatusImage;
            }
            catch (Exception ex)
            {
                log.Error("Error setting status icon to " + pState.ToString());
                log.Error(ex);
            }

        }

        /// <summary>
        /// Replaces the whole quick-ignore map rather than merging, then rebuilds the menu; this
        /// requires Show to have created si.
        /// </summary>
        public void AddQuickIgnores(Dictionary<string, Dictionary<string, bool>> pValue)
        {
            _dicQuickIgnores = pValue;
            si.Menu = GetMenu();
        }

        /// <summary>
        /// Stores the list reference as given and rebuilds the menu so the remove-account submenu
        /// matches it.
        /// </summary>
        public void SetAccounts(List<string> accountEmails)
        {
            _accountEmails = accountEmails;
            si.Menu = GetMenu();
        }

        /// <summary>
        /// The version is stored before the tooltip update so a later showMenulet still uses it.
        /// Errors while setting the tooltip are only printed to the console.
        /// </summary>
        public void SetVersion(string pVersion)
        {
            _strVersion = pVersion;
            try
            {
                si.ToolTip = (string)new NSString(string.Format(BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.StatusIcon_MAC_ToolTip, BrandSettings.AppDisplayName, pVersion));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }

        public void SetHideSyncAll(bool pValue)
        {

        }
        public void SetHideLogonLogoff(bool pValue)
        {

        }
        /// <summary>
        /// load fires after the status item and menu exist, so subscribers can call the setters
        /// that rebuild the menu.
        /// </summary>
        public void Show()
        {
            showMenulet();
            if (load != null)
            {
                load.Invoke();
            }
        }

        private void showMenulet()
        {
            NSStatusBar objStatusBar = NSStatusBar.SystemStatusBar;


            // Square length sizes the item to the status bar's thickness.
            si = objStatusBar.CreateStatusItem(NSStatusItemLength.Square);
            si.HighlightMode = true;
            si.Enabled = true;
            si.ToolTip = string.Format(BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.StatusIcon_MAC_ToolTip, BrandSettings.AppDisplayName, _strVersion);
            updateIcon(GUIStatusIconState.DefaultState);
            si.Menu = GetMenu();
        }


        private void mnuOpen_Click(object sender, EventArgs e)
        {
            if (openClicked != null)
            {
                openClicked();
            }
        }

        private void mnuSyncAll_Click(object sender, EventArgs e)
        {
            if (syncAllClicked != null)
            {
                syncAllClicked();
            }
        }

        private void mnuLogonLogOff_Click(object sender, EventArgs e)
        {
            if (accountToLogOnLogOffClicked != null)
            {
                accountToLogOnLogOffClicked();
            }
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            if (exitClicked != null)
            {
                exitClicked();
            }

        }

        private void mnuPrefrences_Click(object sender, EventArgs e)
        {
            if (optionClicked != null)
            {
                optionClicked();
            }
        }

        /// <summary>
        /// Builds a fresh menu from the current fields each time. In exit-only mode only Quit is
        /// added. Otherwise the order is Open dashboard, Quick ignores when the map is non-empty,
        /// Sync all, Log on/off, the remove-account submenu when accounts exist, Options and Quit,
        /// with separators between groups.
        /// </summary>
        private NSMenu GetMenu()
        {
            NSMenu objMenu = new NSMenu();
            NSMenuItem objItem = null;
            // This runs on every rebuild, so the double-click handler is detached before it is attached.
            // One double-click raises openClicked once, however many rebuilds have run.
            si.DoubleClick -= mnuOpen_Click;
            si.DoubleClick += mnuOpen_Click;

            if (!_blnExitOnly)
            {
                objItem = new NSMenuItem();
                objItem.Title = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.StatusIcon_OpenDashboard;
                objItem.Activated += new EventHandler(mnuOpen_Click);
                objMenu.AddItem(objItem);

                if (_dicQuickIgnores != null && _dicQuickIgnores.Count > 0)
                {
                    objItem = GetQuickIgnoreMenu();
                    objItem.Title = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.StatusIcon_QuickIgnores;
                    objMenu.AddItem(objItem);
                }
                objItem = NSMenuItem.SeparatorItem;
                objMenu.AddItem(objItem);

                objItem = new NSMenuItem();
                objItem.Title = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.StatusIcon_mnuSyncAll;
                objItem.Activated += new EventHandler(mnuSyncAll_Click);
                objMenu.AddItem(objItem);

                objItem = new NSMenuItem();
                objItem.Title = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.StatusIcon_mnuLogOnLogOff;
                objItem.Activated += new EventHandler(mnuLogonLogOff_Click);
                objMenu.AddItem(objItem);

                if (_accountEmails.Count > 0)
                {
                    objItem = NSMenuItem.SeparatorItem;
                    objMenu.AddItem(objItem);

                    objItem = new NSMenuItem();
                    objItem.Title = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.Dashboard_mniRemoveAccount;
                    objItem.Submenu = new NSMenu();
                    foreach (var accountEmail in _accountEmails)
                    {
                        var accountItem = new NSMenuItem();
                        accountItem.Title = accountEmail;
                        accountItem.Activated += new EventHandler(removeAccount_Click);
                        objItem.Submenu.AddItem(accountItem);
                    }
                    objMenu.AddItem(objItem);
                }

                objItem = NSMenuItem.SeparatorItem;
                objMenu.AddItem(objItem);

                objItem = new NSMenuItem();
                objItem.Title = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.Dashboard_mniOptions;
                objItem.Activated += new EventHandler(mnuPrefrences_Click);
                objMenu.AddItem(objItem);

                objItem = NSMenuItem.SeparatorItem;
                objMenu.AddItem(objItem);
            }
            objItem = new NSMenuItem();
            objItem.Title = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.StatusIcon_Quit;
            objItem.Activated += new EventHandler(mnuExit_Click);
            objMenu.AddItem(objItem);

            return objMenu;
        }
        /// <summary>
        /// The clicked item's title is the account e-mail set in GetMenu, which is what the event
        /// passes on.
        /// </summary>
        private void removeAccount_Click(object sender, EventArgs e)
        {
            var objItem = sender as NSMenuItem;
            if (removeAccountClicked != null)
            {
                removeAccountClicked.Invoke(objItem.Title);
            }
        }
        /// <summary>
        /// Builds a three-level menu: Quick ignores, then one item per workspace, then that
        /// workspace's entries with check marks from their flags, a separator when entries exist,
        /// and a Manage item. For example, {"Work": {"*.tmp": true}} yields Work with a checked
        /// *.tmp, a separator and Manage. Each workspace submenu's Title holds the workspace name
        /// for the click handlers.
        /// </summary>
        private NSMenuItem GetQuickIgnoreMenu()
        {
            NSMenuItem objItem = new NSMenuItem();
            objItem.Title = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.StatusIcon_QuickIgnores;
            if (_dicQuickIgnores == null || _dicQuickIgnores.Count == 0)
            {
                return objItem;
            }
            var objSubMenu = new NSMenu();
            foreach (KeyValuePair<string, Dictionary<string, bool>> kvp in _dicQuickIgnores)
            {
                NSMenuItem objItem2 = new NSMenuItem();
                objItem2.Title = kvp.Key;
                objSubMenu.AddItem(objItem2);
                NSMenu objMenu = new NSMenu();
                objMenu.Title = kvp.Key;
                if (kvp.Value.Count > 0)
                {
                    foreach (var ignore in kvp.Value)
                    {
                        NSMenuItem objNsItem = new NSMenuItem();
                        objNsItem.Title = ignore.Key;
                        objNsItem.State = ignore.Value ? NSCellStateValue.On : NSCellStateValue.Off;
                        objNsItem.Activated += new EventHandler(mnuIgnore_ActionEvent);
                        objMenu.AddItem(objNsItem);
                    }
                    objMenu.AddItem(NSMenuItem.SeparatorItem);
                }
                NSMenuItem objManageItem = new NSMenuItem();
                objManageItem.Title = BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.StatusIcon_Manange;
                objManageItem.Activated += new EventHandler(objManage_ActionEvent);
                objMenu.AddItem(objManageItem);

                objItem2.Submenu = objMenu;
            }
            
            objItem.Submenu = objSubMenu;
            return objItem;
        }

        /// <summary>
        /// Reads the workspace name from the parent menu's title, which is set in
        /// GetQuickIgnoreMenu.
        /// </summary>
        private void objManage_ActionEvent(object sender, EventArgs e)
        {
            if (manageIgnoresClicked != null)
            {
                NSMenuItem objItem = sender as NSMenuItem;
                manageIgnoresClicked.Invoke(objItem.Menu.Title);
            }
        }

        public void SetExitOnly(bool pValue)
        {
            _blnExitOnly = pValue;
            si.Menu = GetMenu();
        }

        public void ShowNotification(ISpecificNotification notification)
        {
            // do nothing - this breaks mac osx 10.15
        }

        public void ShowNotification(INotification notification)
        {
            //// Not supported in Mac
        }

        /// <summary>
        /// Unknown workspace names are ignored, and the menu is rebuilt only when an entry was
        /// actually removed.
        /// </summary>
        public void RemoveQuickIgnores(string workspaceName)
        {
            if (_dicQuickIgnores != null && _dicQuickIgnores.ContainsKey(workspaceName))
            {
                _dicQuickIgnores.Remove(workspaceName);
                si.Menu = GetMenu();
            }
        }
    }
}
