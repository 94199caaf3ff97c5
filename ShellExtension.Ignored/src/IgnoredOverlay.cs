/*
 * Provides a COM-visible shell overlay for the Ignored status and loads its icon from the resource
 * provider.
 */
using ShellExtension.Base;
using ShellExtension.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ShellExtension.Ignored
{
    
    [ComVisible(true)]
    public class IgnoredOverlay : Overlaybase
    {
   

        public override IEnumerable<Status> RepresentingStatusses
        {
            get
            {
                // Yields one status, so this overlay stands only for Ignored.
                yield return ShellExtension.Data.Status.Ignored;
            }
        }

        protected override Icon GetOverlayIcon()
        {
            try
            {
                return ResourceProvider.GetIcon(ResourceName.Ignored);
            }
            catch (System.Exception exception)
            {
                // Any failure loading the icon is logged and returned as a null icon, not thrown.
                Logger.BRABERIALog.log(exception);
                return null;
            }
        }
    }
}
