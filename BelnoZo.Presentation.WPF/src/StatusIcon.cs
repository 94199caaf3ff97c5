/*
 * Keeps the menu's inputs in a few fields and rebuilds the whole context menu from them after
 * every setter, so the menu reflects the last values set. Menu clicks never change that state
 * themselves; they only raise events for the controller, which answers through the setters. Show
 * makes the icon visible and then raises load. The tooltip starts as the display name and gains
 * the version once SetVersion is called.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BelnoZo.Branding;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// The tray icon (068 StatusIconController), a WinForms NotifyIcon since WPF has none. Its menu is built
    /// again whenever what it lists changes: open, quick ignores per workspace (a pattern's check mark is its
    /// active state), sync all, log on/off, remove account, options and exit; exit-only mode leaves only exit.
    /// The tree holds no icon art, so a state shows as the system's application, warning or error icon.
    /// Notifications pop up through Notifier.
    /// </summary>
    public class StatusIcon : IStatusIcon
    {
        private readonly NotifyIcon _objNotifyIcon = new NotifyIcon();
        /// <summary>
        /// Workspace name, then pattern, then active flag; AddQuickIgnores replaces the reference
        /// rather than merging, so each rebuild reads the caller's dictionary.
        /// </summary>
        private Dictionary<string, Dictionary<string, bool>> _dicQuickIgnores = new Dictionary<string, Dictionary<string, bool>>();
        /// <summary>
        /// The list from SetAccounts is held as given; its order is the order of the Remove account
        /// submenu.
        /// </summary>
        private List<string> _lstAccounts = new List<string>();
        /// <summary>
        /// When true, the menu holds Exit alone, whatever the other fields say.
        /// </summary>
        private bool _blnExitOnly;
        private bool _blnHideSyncAll;
        private bool _blnHideLogonLogoff;

        public StatusIcon()
        {
            _objNotifyIcon.Icon = SystemIcons.Application;
            setToolTip(BrandSettings.AppDisplayName);
            _objNotifyIcon.DoubleClick += (sender, e) => doubleClicked?.Invoke();
            // The icon would stay in the tray until the mouse passes over it.
            System.Windows.Application.Current.Exit += (sender, e) => _objNotifyIcon.Dispose();
            // The first build makes right-click work before any setter runs: with the starting
            // values the menu reads Open, separator, Sync all, Log on / log off, separator,
            // Options, separator, Exit.
            buildMenu();
        }

        public event ClickEventHandler doubleClicked;
        public event ClickEventHandler openClicked;
        public event ClickEventHandler exitClicked;
        public event genericEventHandler load;
        public event genericEventHandler<string> manageIgnoresClicked;
        public event genericEventHandler<string, string, bool> ignoresClicked;
        public event genericEventHandler<string> removeAccountClicked;
        public event ClickEventHandler accountToLogOnLogOffClicked;
        public event ClickEventHandler syncAllClicked;
        public event ClickEventHandler optionClicked;

        public void Show()
        {
            _objNotifyIcon.Visible = true;
            // load is raised after Visible is set; a subscriber that fills the menu from it
            // triggers a rebuild with each setter it calls.
            load?.Invoke();
        }

        public void updateIcon(GUIStatusIconState pState)
        {
            // Any state not listed below falls to the application icon, the same one shown at
            // start.
            switch (pState)
            {
                case GUIStatusIconState.NoConnection:
                case GUIStatusIconState.NoAccess:
                case GUIStatusIconState.NotPaid:
                case GUIStatusIconState.UnableToSync:
                case GUIStatusIconState.Problem:
                case GUIStatusIconState.FilterChainProblem:
                    _objNotifyIcon.Icon = SystemIcons.Error;
                    break;
                case GUIStatusIconState.ActionRequired:
                case GUIStatusIconState.UserActionRequired:
                case GUIStatusIconState.LowLocalDiskSpace:
                case GUIStatusIconState.UserDisconnected:
                case GUIStatusIconState.NoLoggedOnAccounts:
                case GUIStatusIconState.NotInSync:
                case GUIStatusIconState.Conflict:
                case GUIStatusIconState.OutOfQuota:
                case GUIStatusIconState.Warning:
                case GUIStatusIconState.LocalRestorePointNeeded:
                case GUIStatusIconState.FilesOlderThanRestoration:
                    _objNotifyIcon.Icon = SystemIcons.Warning;
                    break;
                default:
                    _objNotifyIcon.Icon = SystemIcons.Application;
                    break;
            }
        }

        /// <summary>
        /// Replaces the quick ignores: workspace, then pattern and its active state.
        /// </summary>
        public void AddQuickIgnores(Dictionary<string, Dictionary<string, bool>> pValue)
        {
            _dicQuickIgnores = pValue;
            buildMenu();
        }

        public void RemoveQuickIgnores(string workspaceName)
        {
            // Nothing is rebuilt if the workspace was not present; removing the last workspace
            // leaves the dictionary empty, so the rebuilt menu has no Quick ignores entry.
            if (_dicQuickIgnores.Remove(workspaceName))
                buildMenu();
        }

        public void SetVersion(string pVersion)
        {
            // E.g. a 55-character display name plus a space and "1.2.3" gives 61 characters, which
            // fit; anything past 63 is cut by setToolTip.
            setToolTip(BrandSettings.AppDisplayName + " " + pVersion);
        }

        public void SetHideLogonLogoff(bool pValue)
        {
            _blnHideLogonLogoff = pValue;
            buildMenu();
        }

        public void SetExitOnly(bool pValue)
        {
            _blnExitOnly = pValue;
            buildMenu();
        }

        public void SetHideSyncAll(bool directServerLinkOnly)
        {
            // True hides Sync all at the next rebuild.
            _blnHideSyncAll = directServerLinkOnly;
            buildMenu();
        }

        public void SetAccounts(List<string> accountEmails)
        {
            _lstAccounts = accountEmails;
            buildMenu();
        }

        public void ShowNotification(ISpecificNotification notification)
        {
            // The Notifier instance is not kept, so nothing in this class can close or track it.
            new Notifier(notification);
        }

        public void ShowNotification(INotification notification)
        {
            new Notifier(notification);
        }

        /// <summary>
        /// A tray icon's text holds at most 63 characters.
        /// </summary>
        private void setToolTip(string pText)
        {
            // E.g. a 70-character text keeps its first 63 characters and drops the last 7.
            _objNotifyIcon.Text = pText.Length > 63 ? pText.Substring(0, 63) : pText;
        }

        /// <summary>
        /// A fresh menu is built each time instead of edited, so items and handlers never pile up
        /// across calls; the order of Add calls is the order on screen.
        /// </summary>
        private void buildMenu()
        {
            ContextMenuStrip mnuStatusIcon = new ContextMenuStrip();
            if (!_blnExitOnly)
            {
                mnuStatusIcon.Items.Add("Open", null, (sender, e) => openClicked?.Invoke());
                if (_dicQuickIgnores.Count > 0)
                {
                    ToolStripMenuItem mniQuickIgnores = new ToolStripMenuItem("Quick ignores");
                    foreach (KeyValuePair<string, Dictionary<string, bool>> kvpWorkspace in _dicQuickIgnores)
                    {
                        ToolStripMenuItem mniWorkspace = new ToolStripMenuItem(kvpWorkspace.Key);
                        // A click reports the pattern's state as it was when the menu was built,
                        // not a toggled value; the check mark changes only when new data comes
                        // through AddQuickIgnores.
                        foreach (KeyValuePair<string, bool> kvpIgnore in kvpWorkspace.Value)
                            mniWorkspace.DropDownItems.Add(new ToolStripMenuItem(kvpIgnore.Key, null,
                                (sender, e) => ignoresClicked?.Invoke(kvpWorkspace.Key, kvpIgnore.Key, kvpIgnore.Value)) { Checked = kvpIgnore.Value });
                        // The separator is skipped for a workspace with no patterns, so its
                        // submenu holds Manage... alone.
                        if (kvpWorkspace.Value.Count > 0)
                            mniWorkspace.DropDownItems.Add(new ToolStripSeparator());
                        // Each lambda captures its own foreach variable, because C# gives every
                        // iteration a fresh one, so each item reports its own workspace and
                        // pattern.
                        mniWorkspace.DropDownItems.Add("Manage...", null, (sender, e) => manageIgnoresClicked?.Invoke(kvpWorkspace.Key));
                        mniQuickIgnores.DropDownItems.Add(mniWorkspace);
                    }
                    mnuStatusIcon.Items.Add(mniQuickIgnores);
                }
                mnuStatusIcon.Items.Add(new ToolStripSeparator());
                if (!_blnHideSyncAll)
                    mnuStatusIcon.Items.Add("Sync all", null, (sender, e) => syncAllClicked?.Invoke());
                if (!_blnHideLogonLogoff)
                    mnuStatusIcon.Items.Add("Log on / log off", null, (sender, e) => accountToLogOnLogOffClicked?.Invoke());
                if (_lstAccounts.Count > 0)
                {
                    ToolStripMenuItem mniRemoveAccount = new ToolStripMenuItem("Remove account");
                    foreach (string strEmail in _lstAccounts)
                        mniRemoveAccount.DropDownItems.Add(strEmail, null, (sender, e) => removeAccountClicked?.Invoke(strEmail));
                    mnuStatusIcon.Items.Add(mniRemoveAccount);
                }
                mnuStatusIcon.Items.Add(new ToolStripSeparator());
                mnuStatusIcon.Items.Add("Options", null, (sender, e) => optionClicked?.Invoke());
                mnuStatusIcon.Items.Add(new ToolStripSeparator());
            }
            mnuStatusIcon.Items.Add("Exit", null, (sender, e) => exitClicked?.Invoke());
            // The new menu is attached before the old one is disposed, so the icon never points at
            // a disposed menu; the old one is null only on the constructor's first build.
            ContextMenuStrip mnuOld = _objNotifyIcon.ContextMenuStrip;
            _objNotifyIcon.ContextMenuStrip = mnuStatusIcon;
            mnuOld?.Dispose();
        }
    }
}
