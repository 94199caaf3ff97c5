/*
 * Forwards folder-refresh requests to the Finder overlay extension as distributed notifications,
 * reusing the notification name built by ShellExtensionsControl. The parameterless refresh and the
 * driver refresh methods do nothing.
 */
using System;
using Foundation;
using Logging;
using ShellExtension.Data;

namespace Utilities.MacOS
{
	public class SendMessage : Interfaces.ISendMessage
	{
		private static readonly ILog log = LogManager.GetClassLogger (typeof(ProxyDetector));
		private ShellExtensionsControl _shellExtensionControl = new ShellExtensionsControl();

		public void RefreshExplorer ()
		{
		}

		public void RefreshExplorer (string path)
		{
			if (!Utilities.SendMessage.CanSendMessage) {
				return;
			}

			try{
				// The object string is the path prefixed with 'U', and a failure here is only
				// logged.
				NSDistributedNotificationCenter.DefaultCenter.PostNotificationName (string.Format("{0}.ssfo", _shellExtensionControl.GetOverlayIdentiefier()), "U" + path);
			} catch (Exception e) {
				log.Error("Could not send message to Finder:", e);
			}
		}

		public void RefreshExplorerDrivers (string path)
		{
		}
	}
}
