// Stand-in for SharpShell (not served): the two server base classes the shell extensions derive from, with the
// members they override or read. Explorer reaches a handler through COM; here the same entry points are the
// protected members the handlers implement.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SharpShell.Interop;

namespace SharpShell.SharpIconOverlayHandler
{
    /// <summary>Icon overlay handler: Explorer asks CanShowOverlay per item and draws GetOverlayIcon.</summary>
    public abstract class SharpIconOverlayHandler
    {
        protected abstract bool CanShowOverlay(string path, FILE_ATTRIBUTE attributes);
        protected abstract int GetPriority();
        protected abstract Icon GetOverlayIcon();
    }
}

namespace SharpShell.SharpContextMenu
{
    /// <summary>Context menu handler: Explorer hands over the selected items, then asks CanShowMenu and CreateMenu.</summary>
    public abstract class SharpContextMenu
    {
        /// <summary>The items the user right-clicked; set by the shell when it initialises the handler.</summary>
        public IEnumerable<string> SelectedItemPaths { get; private set; } = new string[0];

        protected abstract bool CanShowMenu();
        protected abstract ContextMenuStrip CreateMenu();
    }
}

namespace SharpShell.SharpThumbnailHandler
{
    /// <summary>Thumbnail handler base (imported by ShellExtension.Base, not derived from there).</summary>
    public abstract class SharpThumbnailHandler
    {
    }
}
