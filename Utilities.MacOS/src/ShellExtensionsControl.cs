/*
 * Drives the Finder sync-status overlay extension bundled inside the app. It looks up the
 * extension's bundle identifier, posts messages to it over the distributed notification center,
 * and registers or enables it through pluginkit. Every message goes to the notification name
 * '<identifier>.ssfo' and carries a one-letter prefix for its kind in the object string.
 * StartOverlay enables the extension and then re-enables it every two minutes, and StopOverlay
 * stops that timer and sets the extension to be ignored.
 */
using System;
using System.Collections.Generic;
using Foundation;
using System.Timers;
using ShellExtension.Data;
using System.Linq;

namespace Utilities.MacOS
{
	public class ShellExtensionsControl : Interfaces.IShellExtensionsControl
	{
		private System.Timers.Timer _objTimer;
		/// <summary>
		/// This field is static, so an identifier read once is shared by all instances, and an
		/// empty result is read again on the next call.
		/// </summary>
		private static string _identifier;

		public string GetOverlayIdentiefier()
		{
			if (string.IsNullOrEmpty (_identifier)) {
				_identifier = new Command ("defaults", 
					string.Format ("read '{0}/Contents/Resources/SyncStatusFileOverlay.appex/Contents/Info' CFBundleIdentifier", NSBundle.MainBundle.BundlePath),
					true,
					true).Run ();
			}
			return _identifier;
		}

		public void NotifNewFileserver ()
		{
			NSDistributedNotificationCenter.DefaultCenter.PostNotificationName (string.Format("{0}.ssfo", GetOverlayIdentiefier()), "R");
		}

		public void SendStatus (string path, Status status)
		{
			// For example, status value 2 for /a/b posts 'S2-/a/b'.
			NSDistributedNotificationCenter.DefaultCenter.PostNotificationName (string.Format("{0}.ssfo", GetOverlayIdentiefier()), string.Format("S{0}-{1}", (int)status, path));
		}

		public void SendPaths (string[] paths)
		{
			// Paths are joined with ';', so /a and /b post 'P/a;/b'.
			NSDistributedNotificationCenter.DefaultCenter.PostNotificationName (string.Format("{0}.ssfo", GetOverlayIdentiefier()), string.Format("P{0}",String.Join(";", paths)));    
		}

		public void SendSettings (ShellSetting[] settings)
		{
			// Each setting becomes name:value and the pairs are joined with ';', for example
			// 'Ux:1;y:0'.
			NSDistributedNotificationCenter.DefaultCenter.PostNotificationName (string.Format("{0}.ssfo", GetOverlayIdentiefier()), string.Format("U{0}",String.Join(";", settings.Select(s => s.Name + ":" + s.Value))));    
		}
		#region IShellExtensionControl implementation

		public void StartOverlay ()
		{
			if (!Utilities.SendMessage.CanSendMessage) {
				return;
			}

			enableFinderExtension ();

			startVerificationTimer ();
		}

		private void startVerificationTimer ()
		{
			// 120000 ms is two minutes, and AutoReset keeps the check repeating until StopOverlay
			// disposes the timer.
			_objTimer = new Timer (120000d);
			_objTimer.Elapsed += new ElapsedEventHandler ((sender, e) => {
				enableFinderExtension ();
			});

			_objTimer.AutoReset = true;
			_objTimer.Enabled = true;
		}

		private void enableFinderExtension(){
			var l_resp = new Command ("pluginkit", string.Format ("-m -v -i '{0}'", GetOverlayIdentiefier()),
				             true,
				             true).Run (); //List active matches explicitly (with full version information):
			// '(no matches)' means the extension is not registered yet, so it is added by its
			// bundle path. A listing that starts with '-' leads to electing it again with -e use.
			if (l_resp.Contains ("(no matches)")) {
				//enable the finder plugin for the first time
				new Command ("pluginkit", string.Format ("-a '{0}/Contents/Resources/SyncStatusFileOverlay.appex'", NSBundle.MainBundle.BundlePath),
					             true,
					             true).Run ();
			} else if (l_resp.StartsWith ("-")) {
				new Command ("pluginkit", string.Format ("-e use -i '{0}'", GetOverlayIdentiefier()),
					             true,
					             true).Run ();
			}
		}

		public void StopOverlay ()
		{
			if (!Utilities.SendMessage.CanSendMessage) {
				return;
			}

			try {
				if (_objTimer != null) {
					_objTimer.Stop (); //stop the timer
					_objTimer.Dispose ();
					_objTimer = null;
				}
			} catch {
			}

			//disable the finder extension
			new Command ("pluginkit", string.Format ("-e ignore -i '{0}'", GetOverlayIdentiefier()),
				true,
				true).Run ();
		}

		public void Send (string pQueue, ContextEventMessage pMessage)
		{
		}
		#endregion
	}
}
