/*
 * Adds this product's entries to the Explorer context menu for files, folders and drives, choosing
 * them by asking a Communicator about the first selected path's drive root. OnGetMenuItems finds
 * the first separator, then inserts either a bare dashboard entry (client not running, or path not
 * on a drive that OnDrive accepts) or a parent item with a submenu built by AddDriveMenu for a
 * qualifying drive root or by AddSubMenu otherwise. The flags and drive root it stores on the
 * instance are read later by the submenu builders and by OnExecuteMenuItem, which maps each chosen
 * verb to a Communicator call. The icon bitmap and the Communicator are static and shared by all
 * instances.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using LogicNP.EZShellExtensions;
using System.Drawing;

namespace BelnoZo
{
    namespace ShellExt
    {
        [Guid("EE806E81-E8D1-4767-8A0D-6529163EFAF9")]
        [TargetExtension("*", false)]
        [TargetExtension("Folder",false)]
        [TargetExtension("Drive",true)]
        [ComVisible(true)]
        public class ContextMenuExtensionWithIcons : ContextMenuExtension
        {
            /// <summary>
            /// Replaced by every constructor call, so all instances use the most recently created
            /// Communicator.
            /// </summary>
            private static Communicator com = null;
            /// <summary>
            /// Built once at type initialization by plain concatenation, with no separator inserted
            /// between the folder and the file name.
            /// </summary>
            private static string _dorneVioPath = Settings.ShellExtensionIconPath + "ND_DorneVioContextMenu.ico";
            /// <summary>
            /// Loaded at most once per process, by the first constructor that finds the icon file;
            /// it stays null if the file is missing, and items are then added without a bitmap.
            /// </summary>
            static Bitmap ContextMenuBitMap = null;

            /// <summary>
            /// Set by OnGetMenuItems; each allow flag is only refreshed on the branch that needs
            /// it, so a flag not queried keeps its value from an earlier call on this instance.
            /// </summary>
            private bool _blnOnDrive = false;
            private bool _blnAllowInvite = false;
            private bool _blnAllowUpgrade = false;
            private WorkspaceType _objWorkspaceType;
            private bool _blnAllowFolderLink = false;
            private bool _blnAllowWidget = false;

            /// <summary>
            /// Drive root of the first target, e.g. "D:\" from "D:\Docs\a.txt"; set only on the
            /// accepted-drive branch and used by the drive-scoped verbs in OnExecuteMenuItem.
            /// </summary>
            private string _strDriveLetter;

            public ContextMenuExtensionWithIcons()
                : base()
            {
                // The non-short-circuit & means File.Exists runs on every construction, even when
                // the bitmap is already cached.
                if (ContextMenuBitMap == null & File.Exists(_dorneVioPath))
                {
                    ContextMenuBitMap = new Bitmap(_dorneVioPath);
                }

                com = new Communicator();
            }

            protected override void OnGetMenuItems(GetMenuitemsEventArgs e)
            {
                try
                {
                    if (TargetFiles.Length == 0)
                        return;

                    int i = 0;
                    // Looks for the first separator among items 0 to ItemCount-2, so the last item
                    // is never tested; if none is found, i ends at ItemCount-1.
                    for (i = 0; i <= e.Menu.ItemCount - 1 - 1; i++)
                    {
                        if (e.Menu.Getitem(i).Separator)
                        {
                            break;
                        }
                    }
                    // i becomes the index just before the separator; e.g. items [Open, Edit, ---,
                    // Copy] stop the loop at 2, leaving i = 1, and the helpers below each advance
                    // i before inserting.
                    i -= 1;

                    // Without the client only the dashboard entry is offered; with i = 1 it goes
                    // to index 4, between new separators at 3 and 5.
                    if (!Communicator.ClientRunning)
                    {
                        AddOpenDashBoardMenu(ref e, ref i);
                        return;
                    }

                    // Only the first three characters of the first selected path are checked, so a
                    // multi-selection is judged by its first item; a path shorter than three
                    // characters throws and ends in the catch below with nothing inserted.
                    _blnOnDrive = com.OnDrive(TargetFiles[0].Substring(0, 3));

                    if (!_blnOnDrive)
                    {
                        // Shifts the insertion two places further down than the client-not-running
                        // case; with i = 1 the entries land at 5, 6 and 7.
                        i += 2;
                        AddOpenDashBoardMenu(ref e, ref i);
                        return;
                    }

                    _strDriveLetter = TargetFiles[0].Substring(0, 3);
                    // The returned item is the parent whose SubMenu the builders below fill.
                    ShellMenuItem main = AddMainMenu(ref e, ref i);

                    _objWorkspaceType = com.getWorkspaceType(TargetFiles[0].Substring(0, 3));
                    // A one-item selection of exactly three characters is a drive root such as
                    // "D:\"; a personal fileserver root falls to the else branch, where AddSubMenu
                    // gives it only the dashboard entry because folder entries require a team
                    // workspace.
                    if (TargetFiles.Length == 1 && TargetFiles[0].Length == 3 && (_objWorkspaceType != WorkspaceType.PersonalFileserver))
                    {
                        _blnAllowInvite = com.InviteAllowed(TargetFiles[0].Substring(0, 3));
                        _blnAllowUpgrade = com.AllowUpgrade(TargetFiles[0].Substring(0, 3));
                        AddDriveMenu(ref e, ref i, ref main);
                        return;
                    }
                    else
                    {
                        _blnAllowFolderLink = com.FolderLinkAllowed(TargetFiles[0].Substring(0, 3));
                        _blnAllowWidget = com.WidgetAllowed(TargetFiles[0].Substring(0, 3));
                        AddSubMenu(ref e, ref main, ref i);
                    }
                }
                catch(Exception Ex)
                {
                    // Any failure is logged and swallowed, keeping whatever entries were inserted
                    // before it.
                    Logger.Log(this,Ex);
                }
            }

            private void AddSeperator(ref int index, ref GetMenuitemsEventArgs e)
            {
                // Pre-increments, so the separator goes one slot after the index received, and
                // index is left pointing at it.
                index += 1;
                ShellMenuItem seperate =  e.Menu.InsertItem("_", "Seperator", "", index);
                seperate.Separator = true;
            }

            private void AddMenuItemWithIcon(String pCaption, String verb, String pHelperstring, ref int index, ref GetMenuitemsEventArgs e)
            {
                // Same pre-increment as AddSeperator; the shared icon is only attached when the
                // static bitmap was loaded.
                index += 1;
                ShellMenuItem item = e.Menu.InsertItem(pCaption, verb, pHelperstring, index);
                if (ContextMenuExtensionWithIcons.ContextMenuBitMap != null)
                    item.SetBitmap(ContextMenuExtensionWithIcons.ContextMenuBitMap);
            }
            private void AddSubMenuItem(string pCaption, string verb, string pHelperstring, ref ShellMenuItem parent, ref int index)
            {
                // Unlike the top-level helpers, submenu helpers insert at index and then
                // increment, so a counter starting at 0 fills slots 0, 1, 2 in call order.
                parent.SubMenu.InsertItem(pCaption, verb, pHelperstring, index);
                index += 1;
            }

            private void AddSubMenuItem(string pCaption, string verb, string pHelperstring, ref ShellMenuItem parent, ref int index, bool Enabled)
            {
                var _with1 = parent.SubMenu.InsertItem(pCaption, verb, pHelperstring, index);
                // A disabled item still takes a slot, so positions after it do not shift.
                if (!Enabled)
                {
                    _with1.Enabled = false;
                }
                index += 1;
            }

            private void AddOpenDashBoardMenu(ref GetMenuitemsEventArgs e, ref int i)
            {
                // With the helpers' own pre-increments the dashboard entry lands at i+3, between
                // separators at i+2 and i+4, and i ends at i+4.
                i += 1;
                AddSeperator(ref i,ref e);
                AddMenuItemWithIcon(  string.Format( Localizer.GetText(GUIMessageCode.OpenDashboard),(string)BelnoZo.Branding.Properties.Branding.AppShellExtDisplayName) ,"ShowDashBoard",string.Format( Localizer.GetText(GUIMessageCode.OpenDashboardHelpString),BelnoZo.Branding.Properties.Branding.AppShellExtDisplayName), ref i ,ref e);
                AddSeperator(ref i, ref e);
            }

            private ShellMenuItem AddMainMenu(ref GetMenuitemsEventArgs e,ref int i)
            {
                // Produces a separator at i+1, the parent item at i+2 and a separator at i+3,
                // leaving i at i+3.
                AddSeperator(ref i, ref e);
                i += 1;
                ShellMenuItem item = e.Menu.InsertItem(string.Format(Localizer.GetText(GUIMessageCode.DorneVioTools),BelnoZo.Branding.Properties.Branding.AppShellExtDisplayName), "DorneVioMenu", string.Format( Localizer.GetText(GUIMessageCode.DorneVioToolsHelpString) , BelnoZo.Branding.Properties.Branding.AppShellExtDisplayName),i);
                // Marks this as a parent item; its children are added through SubMenu by
                // AddDriveMenu or AddSubMenu after this returns.
                item.HasSubMenu = true;
                if (ContextMenuExtensionWithIcons.ContextMenuBitMap != null)
                    item.SetBitmap(ContextMenuExtensionWithIcons.ContextMenuBitMap) ;

                AddSeperator(ref i, ref e);

                return item;
            }

            /// <summary>
            /// The open entry is always added. A single file gets a prideria. A single folder on a
            /// team workspace gets a folder link and a widget entry, each only if allowed. A
            /// multiple selection gets only the open entry.
            /// </summary>
            private void AddSubMenu(ref GetMenuitemsEventArgs e, ref ShellMenuItem parent, ref int i)
            {
                // Submenu positions count from 0, independently of the top-level index i.
                int submenucount = 0;
                AddSubMenuItem(string.Format(Localizer.GetText(GUIMessageCode.OpenDashboard),BelnoZo.Branding.Properties.Branding.AppShellExtDisplayName), "ShowDashBoard", string.Format(Localizer.GetText(GUIMessageCode.OpenDashboardHelpString),(string) BelnoZo.Branding.Properties.Branding.AppShellExtDisplayName), ref parent, ref submenucount);

                if (TargetFiles.Length == 1)
                {
                    if (File.Exists(TargetFiles[0]))
                    {
                        AddSubMenuItem(Localizer.GetText(GUIMessageCode.SendPrideRia), "SendPrideRia", Localizer.GetText(GUIMessageCode.SendPrideRiaHelpString), ref parent,ref submenucount);
                    }
                    else if (!string.IsNullOrEmpty(TargetFiles[0])  &&_objWorkspaceType.Equals(WorkspaceType.TeamFileserver) && Directory.Exists(TargetFiles[0]))
                    {
                        if (_blnAllowFolderLink)
                        {
                            AddSubMenuItem(Localizer.GetText(GUIMessageCode.SendFolderLink), "SendFolderLink", Localizer.GetText(GUIMessageCode.SendFolderLinkHelpString), ref parent,ref submenucount);
                        }

                        if (_blnAllowWidget)
                        {
                            AddSubMenuItem(Localizer.GetText(GUIMessageCode.CreateWidget), "SendWidget", Localizer.GetText(GUIMessageCode.SendWidgetHelpString), ref parent, ref submenucount);
                        }

                    }
                }

            }

            private void AddDriveMenu(ref GetMenuitemsEventArgs e, ref int i, ref ShellMenuItem main)
            {
                // Resulting layout: dashboard 0, invite 1, separator 2, sync 3, connect 4,
                // disconnect 5, separator 6, add fileserver 7, upgrade 8 when allowed.
                int submenucount = 0;

                AddSubMenuItem(string.Format( Localizer.GetText(GUIMessageCode.OpenDashboard),BelnoZo.Branding.Properties.Branding.AppShellExtDisplayName),
                    "ShowDashBoard", string.Format(Localizer.GetText(GUIMessageCode.OpenDashboardHelpString),BelnoZo.Branding.Properties.Branding.AppShellExtDisplayName), ref main, ref submenucount);

                // Invite is always shown and only greyed out when not allowed, while Upgrade below
                // is left out entirely when not allowed.
                if (_blnAllowInvite)
                {
                    AddSubMenuItem( Localizer.GetText(GUIMessageCode.Invite), "InviteUser",  Localizer.GetText(GUIMessageCode.InviteHelpString), ref main, ref submenucount);
                }
                else
                {
                    AddSubMenuItem(Localizer.GetText(GUIMessageCode.Invite), "InviteUser", Localizer.GetText(GUIMessageCode.InviteHelpString), ref main, ref submenucount,false);
                }

                // This InsertItem overload takes no verb, and the counter is advanced by hand
                // because the helper is bypassed.
                ShellMenuItem subseperator = main.SubMenu.InsertItem("_", submenucount);
                subseperator.Separator = true;
                submenucount += 1;

                AddSubMenuItem(Localizer.GetText(GUIMessageCode.SyncNow), "SyncNow", Localizer.GetText(GUIMessageCode.SyncNowHelpString), ref main, ref submenucount);
                AddSubMenuItem(Localizer.GetText(GUIMessageCode.Connect), "Connect", Localizer.GetText(GUIMessageCode.ConnectHelpString), ref main, ref submenucount);
                AddSubMenuItem(Localizer.GetText(GUIMessageCode.Disconnect), "Disconnect", Localizer.GetText(GUIMessageCode.DisconnectHelpString), ref main, ref submenucount);

                ShellMenuItem lastseperator = main.SubMenu.InsertItem("_", submenucount);
                lastseperator.Separator = true;
                submenucount += 1;

                AddSubMenuItem(Localizer.GetText(GUIMessageCode.AddFileserver), "AddFileserver", Localizer.GetText(GUIMessageCode.AddFileserverHelpString),ref main,ref submenucount);
                if (_blnAllowUpgrade)
                {
                    AddSubMenuItem(Localizer.GetText(GUIMessageCode.Upgrade), "UpgradeFileserver", Localizer.GetText(GUIMessageCode.UpgradeHelpString),ref main,ref submenucount );
                }              
            }
            

            protected override bool OnExecuteMenuItem(ExecuteItemEventArgs e)
            {
                // Drive-scoped verbs use _strDriveLetter, set during OnGetMenuItems on this
                // instance, while file-scoped verbs use the first selected path; the parent item's
                // verb and the separators' verb reach default.
                switch (e.MenuItem.Verb)
                {
                    case "ShowDashBoard":
                        com.Activate();
                        break;
                    case "Connect":
                        com.ConnectWorkspace(_strDriveLetter);
                        break;
                    case "Disconnect":
                        com.DisconnectWorkspace(_strDriveLetter);
                        break;
                    case "SyncNow":
                        com.SyncWorkspace(_strDriveLetter);
                        break;
                    case "InviteUser":
                        com.InviteUser(_strDriveLetter);
                        break;
                    case "SendPrideRia":
                        com.SendPrideria(TargetFiles[0]);
                        break;
                    case "SendFolderLink":
                        com.SendFolderlink(TargetFiles[0]);
                        break;
                    case "SendWidget":
                        com.SendWidget(TargetFiles[0]);
                        break;
                    case "UpgradeFileserver":
                        com.UpgradeFileserver(_strDriveLetter);
                        break;
                    case "AddFileserver":
                        com.AddFileserver();
                        break;
                    default:
                        // Reports the verb as not handled here.
                        return false;
                }

                return true;
            }

            #region DLL Registration
            /// <summary>
            /// This function is called when the DLL is about to be registered.
            /// You can put your own code in here that should be run during
            /// registration.
            /// </summary>
            [ComRegisterFunction()]
            public static void Register(System.Type t)
            {
                // Registers this class's type directly rather than the passed type t.
                LogicNP.EZShellExtensions.ContextMenuExtension.RegisterExtension(typeof(BelnoZo.ShellExt.ContextMenuExtensionWithIcons));
            }

            /// <summary>
            /// This function is called when the DLL is about to be unregistered.
            /// You can put your own code in here that should be run during
            /// unregistration.
            /// </summary>
            [ComUnregisterFunction()]
            public static void UnRegister(System.Type t)
            {
                LogicNP.EZShellExtensions.ContextMenuExtension.UnRegisterExtension(typeof(BelnoZo.ShellExt.ContextMenuExtensionWithIcons));
            }
            #endregion
        }
    }
}
