/*
 * Provides a COM-visible shell overlay tied only to the InSync status, loading its icon from the
 * resource provider.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ShellExtension.Base;
using ShellExtension.Data;
using ShellExtension.Logger;

namespace ShellExtension.InSync
{
	[ComVisible(true)]
	public class InSyncOverlay : Overlaybase
	{
		public override IEnumerable<Status> RepresentingStatusses
		{
			get
			{
				yield return Status.InSync;
			}
		}

		protected override System.Drawing.Icon GetOverlayIcon()
		{
			try
			{
				return ResourceProvider.GetIcon(ResourceName.InSync);
			}
			catch (Exception ex)
			{
				BRABERIALog.log(ex);
				// Load failures are logged and answered with null, so no exception leaves this
				// method.
				return null;
			}
		}
	}
}
