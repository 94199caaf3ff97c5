/*
 * Supplies a COM-visible shell overlay for items whose status is not in sync, loading its icon
 * from resources.
 */
using ShellExtension.Base;
using ShellExtension.Data;
using ShellExtension.Logger;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ShellExtension.WaitingForSync
{
  [ComVisible(true)]
  public class WaitingForSyncOverlay : Overlaybase
  {
    /// <summary>
    /// Yields a single status, so this overlay covers only NotInSync items.
    /// </summary>
    public override IEnumerable<Status> RepresentingStatusses { get { yield return Status.NotInSync; } }

    protected override Icon GetOverlayIcon()
    {
      try
      {
        return ResourceProvider.GetIcon(ResourceName.WaitingForSync);
      }
      catch (Exception ex)
      {
        // A failed icon load is logged and answered with null rather than thrown.
        BRABERIALog.log(ex);
        return null;
      }
    }
  }
}
