/*
 * Makes sure the roaming and local per-app data directories exist and logs their paths. It reports
 * success so that the caller can ask the external installer for help when creation fails.
 */
using System;
using AppKit;
using Foundation;
using System.IO;

namespace Installer.MacOS.Component
{
	public class AppData
	{
		public bool TryInstall()
		{
			Log.Write ("Checking application data directories");
			Log.Write ("Roaming Directory is: " + Settings.RoamingAppDataPath);
			Log.Write ("Local Directory is: " + Settings.LocalAppDataPath);

			// Any exception, such as denied access, is logged and turned into false instead of
			// being thrown.
			try {
				if (!Directory.Exists (Settings.RoamingAppDataPath)) {
					Directory.CreateDirectory (Settings.RoamingAppDataPath);
				}

				if (!Directory.Exists (Settings.LocalAppDataPath)) {
					Directory.CreateDirectory (Settings.LocalAppDataPath);
				}
				return true;
			} catch (Exception ex) {
				Log.Write(ex.Message);
				return false;
			}
		}
	}
}
