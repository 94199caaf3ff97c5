/*
 * Defines a COM-visible overlay that covers three disconnection statuses and loads its icon from
 * resources, returning null if loading throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using ShellExtension.Base;
using ShellExtension.Data;
using ShellExtension.Logger;

namespace ShellExtension.Disconnected
{
    [ComVisible(true)]
    public class DisconnectedOverlay : Overlaybase
    {
        public override IEnumerable<Status> RepresentingStatusses
        {
            get
            {
                // Yielded lazily, so every enumeration gives these three statuses in this order.
                yield return Status.Disconnected;
                yield return Status.UserDisconnected;
                yield return Status.NoConnection;
            }
        }

        protected override Icon GetOverlayIcon()
        {
            try
            {
                return ResourceProvider.GetIcon(ResourceName.Disconnected);
            }
            catch (Exception e)
            {
                BRABERIALog.log(e);
                // Callers get null instead of the exception, so they must handle a missing icon.
                return null;
            }
        }
    }
}
