/*
 * Registers the app extension bundled in Resources with pluginkit when pluginkit's listing does
 * not show the bundle's version. The version and identifier are read from the bundle's Info plist
 * with the defaults tool each time the properties are read, so each check starts new processes.
 */
using System;

namespace Installer.MacOS.Component
{
	//	Requires OS X Yosemite (10.10.5)
	public class FileOverlayAppExtension
	{
		private string ExtentionPath
		{
			get
			{
				return Settings.BundlePath + "/Contents/Resources/SyncStatusFileOverlay.appex";
			}
		}

		private Version InstalledVersion
		{
			get
			{	
				// The Version constructor throws if the output is null or not a dotted number.
				Command com = new Command ("defaults", "read '" + ExtentionPath + "/Contents/Info' CFBundleVersion", true, true);
				string ver = com.Run();
				return new Version(ver);
			}
		}

		private string Identifier
		{
			get
			{
				Command com = new Command ("defaults", "read '" + ExtentionPath + "/Contents/Info' CFBundleIdentifier", true, true);
				return com.Run();
			}
		}

		private bool IsInstalled()
		{
			// Only the first line of pluginkit output is searched for the bundled version string.
			Command com = new Command ("pluginkit", "-m -v -i " + Identifier, true, true);
			string result = com.Run();
			return result != null && result.Contains(InstalledVersion.ToString());
		}

		private void RunInstall()
		{
			// Registers the bundle path with -a, then turns the plugin on for use by its
			// identifier with -e use.
			Command com1 = new Command ("pluginkit", "-a '" + ExtentionPath + "'", true, true);
			com1.Run ();
			Command com2 = new Command ("pluginkit", "-e use -i '" + Identifier + "'", true, true);
			com2.Run ();
		}
			
		public void Install()
		{
			if (Settings.OSVersion < new Version("10.10.5"))
			{
				Log.Write(string.Format("FileOverlayAppExtension not supported on {0}, only supported starting Yosemite (10.10.5)", Settings.OSVersion));
			}

			if (!IsInstalled())
			{
				Log.Write("FileOverlayAppExtension not installed, installing...");
				RunInstall();
			}
			else
			{
				Log.Write("FileOverlayAppExtension already installed");
			}
		}

	}
}
