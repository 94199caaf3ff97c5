/*
 * Runs startup checks and, when any check collects a flag, launches the bundled Installer.app with
 * those flags and ends the current process. Some checks act directly (extension registration,
 * certificates), while data-directory, write-permission and location problems add flags. Run
 * returns false when no installer is bundled or no flag was collected, letting startup continue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Foundation;
using AppKit;

using Installer.MacOS.Component;

using Settings = Installer.MacOS.Settings;

namespace Installer.MacOS
{
	public class Installer
	{
		public bool Run()
		{
			// Without a bundled Installer.app none of the checks run, including the certificate
			// and extension steps.
			if (!Directory.Exists(Settings.InstallerPath))
			{
				Log.Write("Installer not in application at path " + Settings.InstallerPath + ", skipping...");
				return false;
			}

			Log.Write("");
			Log.Write("");
			Log.Write("");
			Log.Write("-------------------------------------------------------------------------");
			Log.Write("-------------------------------------------------------------------------");
			Log.Write("-------------------------------------------------------------------------");
			Log.Write("Current DateTime: " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString());
			Log.Write("APPNAME = " + Settings.AppName);
			Log.Write("BUNDLEPATH = " + Settings.BundlePath);
			List<string> argmnts = RunChecks();
			if (argmnts.Count > 0)
			{
				Log.Write("Running the installer...");
				// RunInstaller ends the process, so control does not normally come back here.
				RunInstaller(argmnts);
				return true;
			}
			else
			{
				Log.Write("No need to run the installer, continue startup...");
				return false;
			}
		}

		private List<string> RunChecks()
		{
            var argmnts = new List<string>();
			Log.Write ("Checking SSFO.appex");
			FileOverlayAppExtension overlay = new FileOverlayAppExtension ();
			overlay.Install ();
			Log.Write ("Checking permissions for OSCredentials");
			new OSCredentials ().Install ();
			Log.Write ("Checking mono certificates");
			Certificate cert = new Certificate ();
			cert.Install ();
			Log.Write ("Checking AppData directories");
			AppData data = new AppData ();
			if (data.TryInstall () == false)
			{
				Log.Write ("Failed creating AppData directories, running installer");
				// Each flag carries its own leading space, so joining with an empty separator
				// gives, for two failures, " -mkdir -r".
				argmnts.Add (" -mkdir");
			}
			Log.Write ("Check for write permissions in resource directory");
			// Each single quote becomes '\'' so that it closes, escapes and reopens the shell
			// quoting around the path.
			string quotedBundlePath = Settings.BundlePath.Replace ("'", "'\\''");
			// The test prints writable only when Resources is writable, so empty output adds the
			// -r flag.
			Command com = new Command ("/bin/sh", "-c \"if [ -w '" + quotedBundlePath + "/Contents/Resources/' ] ; then echo 'writable' ; fi;\"", true, true);
			string performed = com.Run ();
			if (string.IsNullOrEmpty (performed))
			{
				Log.Write ("Chmodding resources folder");
				argmnts.Add (" -r");
			}
			Log.Write ("Checking if application runs in /Applications");
			Log.Write ("Application is running from " + AppDomain.CurrentDomain.BaseDirectory);
			// A textual prefix test on the assembly's base directory decides the location. Any
			// other location adds -cpap.
			if (!AppDomain.CurrentDomain.BaseDirectory.StartsWith ("" + Path.DirectorySeparatorChar + "Applications"))
			{
				Log.Write ("Applications is not running in /Applications, running installer which will move to correct location");
				argmnts.Add (" -cpap");
			}			
			return argmnts;
		}

		private void RunInstaller(List<string> pInstallerArguments)
		{
			Log.Write("Starting installer:");
			Log.Write(Settings.InstallerPath + "/Contents/MacOS/Installer " + string.Join("", pInstallerArguments));
			// The installer is started without waiting, and this app then exits at once with code
			// 0.
			Process.Start(Settings.InstallerPath + "/Contents/MacOS/Installer", string.Join("", pInstallerArguments));
			Log.Write("Exiting " + Settings.AppName + " to let the installer do it's job");
			System.Environment.Exit(0);
		}
	}
}
