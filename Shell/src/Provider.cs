/*
 * Static entry point that builds the shell-extension services once and gives the rest of the
 * program access to the shared overlay status provider.
 */
using BelnoZo.Business;
using Ignores;
using SyncLib.DB;
using Shell.Overlay;
using Shell.ContextMenu;

namespace Shell
{
    public static class Provider
    {
        private static OverlayEventListener overlay;
        private static OverlayStatusProvider overlayStatusProvider;
        private static DBWriter shellExtensionDBWriter;
        private static OverlayRequestListener overlayRequestListener;
        private static ContextMenuEventListener contextMenuEventListener;

        /// <summary>
        /// Order matters: one DBWriter is shared by all listeners, and the status provider is built
        /// before the event listener, whose handlers also reach it through
        /// GetOverlayStatusProvider.
        /// </summary>
        public static void Initialize()
        {
            Utilities.ShellExtensionsControl.StartOverlay();

            shellExtensionDBWriter = new DBWriter();
            overlayStatusProvider = new OverlayStatusProvider(shellExtensionDBWriter);
            overlay = new OverlayEventListener(overlayStatusProvider, shellExtensionDBWriter);
            overlayRequestListener = new OverlayRequestListener(overlayStatusProvider);
            contextMenuEventListener = new ContextMenuEventListener(shellExtensionDBWriter);
        }

        internal static OverlayStatusProvider GetOverlayStatusProvider()
        {
            return overlayStatusProvider;
        }

        /// <summary>
        /// Needs Initialize to have run first.
        /// </summary>
        public static void MarkAsFreshImport(Workspace pWorkspace)
        {
            overlayStatusProvider.GetByWorkspace(pWorkspace).MarkAsFreshImport(pWorkspace);
        }
    }
}
