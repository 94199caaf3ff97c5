/*
 * Declares Error as the single status this overlay represents and loads its icon from the
 * resources, logging any exception and giving null instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using ShellExtension.Base;
using ShellExtension.Data;
using ShellExtension.Logger;

namespace ShellExtension.Error
{
    /// <summary>
    /// Overlay for items in the Error status.
    /// </summary>
    [ComVisible(true)]
    public class ErrorOverlay : Overlaybase
    {
        public override IEnumerable<Status> RepresentingStatusses
        {
            get
            {
                yield return Status.Error;
            }
        }

        protected override Icon GetOverlayIcon()
        {
            try
            {
                return ResourceProvider.GetIcon(ResourceName.Error);
            }
            catch (Exception ex)
            {
                BRABERIALog.log(ex);
                // When the icon cannot be loaded, Overlaybase receives null here rather than an
                // exception.
                return null;
            }
        }
    }
}
