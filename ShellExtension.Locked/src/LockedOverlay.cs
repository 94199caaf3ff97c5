/*
 * Supplies the shell overlay for locked items: it declares Locked as its only represented status
 * and loads the matching icon from the resource provider.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;

using ShellExtension.Base;
using ShellExtension.Data;
using ShellExtension.Logger;

namespace ShellExtension.Locked
{
    [ComVisible(true)]
    public class LockedOverlay : Overlaybase
    {
        public override IEnumerable<Status> RepresentingStatusses
        {
            get
            {
                yield return Status.Locked;
            }
        }

        protected override Icon GetOverlayIcon()
        {
            try
            {
                return ResourceProvider.GetIcon(ResourceName.Locked);
            }
            catch (Exception exc)
            {
                exc.log();
                // A failed icon lookup is logged and yields null rather than passing the exception
                // to the caller.
                return null;
            }
        }
    }
}
