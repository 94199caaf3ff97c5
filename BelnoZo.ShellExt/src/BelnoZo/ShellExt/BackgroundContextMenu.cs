/*
 * Adds one dashboard entry to the folder-background context menu, placed next to the first
 * separator, and adds nothing when the menu flags equal certain exact values. Choosing the entry
 * creates a Communicator on demand and activates the dashboard.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using LogicNP.EZShellExtensions;

namespace BelnoZo.ShellExt
{

    [Guid("FA1A17FE-78A6-4150-A1EF-4C53A6C94F5C")]
    [ComVisible(true)]
    public class BackgroundContextMenu: DirBackgroundContextMenuExtension
    {
        /// <summary>
        /// The icon at this path is loaded into a new Bitmap every time the menu is built.
        /// </summary>
        string _strContextMenuIcon = Settings.ShellExtensionIconPath + "\\ND_DorneVioContextMenu.ico";
            
        protected override bool OnInitialize()
        {
            // Accepts every initialization, so the menu is offered for any folder background.
            return true;
        }

        #region "     Custom Functions      "

        protected override void OnGetMenuItems(GetMenuitemsEventArgs e)
        {
            try
            {
                // Each test is an exact equality on the whole flag value, so a value with any
                // extra bit set does not match and the entry is still added.
                if ((int)e.Flags == 0x0002)
                    return;
                if ((int)e.Flags == 0x0014)
                    return;
                if ((int)e.Flags == 0x00010000)  //for win7 the flag is not defined so generating the flag 0x00010000
                    return;
                if ((int)e.Flags == 0x00010020)
                    return;

                int i = 0;
                {
                    i = 1;
                    // Because item i-1 is tested, only items 0 to ItemCount-3 are checked; e.g.
                    // [Open, ---, View, Sort, New] breaks at i = 2, so i becomes 1, the
                    // separator's index.
                    for (; i <= e.Menu.ItemCount - 1 - 1; i++)
                    {
                        if (e.Menu.Getitem(i - 1).Separator)
                        {
                            break;
                        }
                    }
                    i -= 1;

                    // AddSeperator inserts at i and then increments, so the new separator goes
                    // before the existing one and the dashboard item follows at the next slot.
                    AddSeperator(ref i, ref e);

                    ShellMenuItem item = e.Menu.InsertItem(string.Format(Localizer.GetText(GUIMessageCode.OpenDashboard), (string)BelnoZo.Branding.Properties.Branding.AppShellExtDisplayName), "ShowDashBoard", string.Format(Localizer.GetText(GUIMessageCode.OpenDashboardHelpString), (string)BelnoZo.Branding.Properties.Branding.AppShellExtDisplayName), i);
                    // Without the icon file the item is still added, just without a bitmap.
                    if (File.Exists(_strContextMenuIcon))
                    {
                        Bitmap b = new Bitmap(_strContextMenuIcon);
                        item.SetBitmap(b);
                    }

                    i += 1;
                }
            }
            catch (Exception Ex)
            {
                Logger.Log(this, Ex);
            }
        }

        private void AddSeperator(ref int index, ref GetMenuitemsEventArgs e)
        {
            // Post-increments, unlike the pre-incrementing helper of the same name in
            // ContextMenuExtensionWithIcons.
            ShellMenuItem seperate = e.Menu.InsertItem("_", "Seperator", "", index);
            seperate.Separator = true;
            index = index + 1;
        }

        #endregion

        #region "     Menu Execution      "

        protected override bool OnExecuteMenuItem(ExecuteItemEventArgs e)
        {
            // Returns true for any verb, including ones not matched here.
            switch (e.MenuItem.Verb)
            {
                case "ShowDashBoard":
                    {
                        Communicator com = new Communicator();
                        com.Activate();
                    }
                    break;
            }

            return true;
        }

        #endregion

        #region DLL Registration
        /// <summary>
        /// This function is called when the DLL is about to be registered.
        /// You can put your own code in here that should be run during
        /// registration.
        /// </summary>
        [ComRegisterFunction()]
        public static void Register(System.Type t)
        {
            DirBackgroundContextMenuExtension.RegisterExtension(typeof(BelnoZo.ShellExt.BackgroundContextMenu));
        }

        /// <summary>
        /// This function is called when the DLL is about to be unregistered.
        /// You can put your own code in here that should be run during
        /// unregistration.
        /// </summary>
        [ComUnregisterFunction()]
        public static void UnRegister(System.Type t)
        {
            DirBackgroundContextMenuExtension.UnRegisterExtension(typeof(BelnoZo.ShellExt.BackgroundContextMenu));
        }
        #endregion
    }
}
