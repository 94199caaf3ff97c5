// Stand-in for LogicNP EZShellExtensions (not served): the shell menu model and the event arguments the
// extension's callbacks get, with the members 098 uses.
using System.Collections.Generic;
using System.Drawing;

namespace LogicNP.EZShellExtensions
{
    /// <summary>A shell menu: an ordered list of items into which an extension inserts its own.</summary>
    public class ShellMenu
    {
        private readonly List<ShellMenuItem> items = new List<ShellMenuItem>();

        public int ItemCount => items.Count;

        public ShellMenuItem Getitem(int index) => items[index];

        /// <summary>Inserts a new item with only a caption (e.g. "_" for a separator) at index.</summary>
        public ShellMenuItem InsertItem(string caption, int index) => InsertItem(caption, "", "", index);

        /// <summary>Inserts a new item at index (clamped to the menu's ends) and returns it.</summary>
        public ShellMenuItem InsertItem(string caption, string verb, string helpString, int index)
        {
            var item = new ShellMenuItem(caption, verb, helpString);
            items.Insert(System.Math.Max(0, System.Math.Min(index, items.Count)), item);
            return item;
        }
    }

    /// <summary>One menu entry; the verb names it when the user picks it.</summary>
    public class ShellMenuItem
    {
        private ShellMenu subMenu;

        public ShellMenuItem(string caption, string verb, string helpString)
        {
            Caption = caption;
            Verb = verb;
            HelpString = helpString;
        }

        public string Caption { get; }
        public string Verb { get; }
        public string HelpString { get; }
        public bool Separator { get; set; }
        public bool Enabled { get; set; } = true;
        public Bitmap Bitmap { get; private set; }

        /// <summary>Whether the item opens a submenu; setting it creates the (empty) submenu.</summary>
        public bool HasSubMenu
        {
            get => subMenu != null;
            set => subMenu = value ? subMenu ?? new ShellMenu() : null;
        }

        public ShellMenu SubMenu => subMenu;

        public void SetBitmap(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }
    }

    /// <summary>Passed to OnGetMenuItems: the menu to fill and the shell's CMF_* flags.</summary>
    public class GetMenuitemsEventArgs
    {
        public GetMenuitemsEventArgs(ShellMenu menu, int flags)
        {
            Menu = menu;
            Flags = flags;
        }

        public ShellMenu Menu { get; }
        public int Flags { get; }
    }

    /// <summary>Passed to OnExecuteMenuItem: the item the user picked.</summary>
    public class ExecuteItemEventArgs
    {
        public ExecuteItemEventArgs(ShellMenuItem menuItem)
        {
            MenuItem = menuItem;
        }

        public ShellMenuItem MenuItem { get; }
    }

    /// <summary>Filled by OnGetOverlayIconFileAndIndex: the .ico file and the icon's index in it.</summary>
    public class IconFileAndIndexEventArgs
    {
        public string IconFile { get; set; }
        public int IconIndex { get; set; }
    }
}
