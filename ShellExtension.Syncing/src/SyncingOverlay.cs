using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using ShellExtension.Base;
using ShellExtension.Data;
using ShellExtension.Logger;

namespace ShellExtension.Syncing
{
    /// <summary>
    /// Overlay handler class.
    /// </summary>
    [ComVisible(true)]
    public class SyncingOverlay
        : Overlaybase
    {
        /// <summary>
        /// Gets the statusses this overlay should represent.
        /// </summary>
        public override IEnumerable<Status> RepresentingStatusses
        {
            get
            {
                // Both statuses share this one icon, so paused items look the same as items that
                // are syncing.
                yield return Status.Syncing;
                yield return Status.SyncPaused;
            }
        }

        /// <summary>
        /// Gets the icon for overlay.
        /// </summary>
        /// <returns>Icon for overlay.</returns>
        protected override Icon GetOverlayIcon()
        {
            try
            {
                // Any exception from loading the resource is caught below.
                return ResourceProvider.GetIcon(ResourceName.Syncing);
            }
            catch (Exception ex)
            {
                BRABERIALog.log(ex);
                // Returning null instead of rethrowing keeps a load failure out of the shell; with
                // no icon the overlay simply shows nothing.
                return null;
            }
        }
    }
}
