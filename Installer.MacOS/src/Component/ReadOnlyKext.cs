/*
 * Decides whether the external installer must run for the read-only kernel extension. It does so
 * when the extension is absent from /Library/Extensions, when its installed Info.plist differs
 * from the copy bundled inside Installer.app, or when a copy remains in the legacy
 * /System/Library/Extensions location. It only inspects and installs nothing.
 */
using System.IO;
using Foundation;

namespace Installer.MacOS.Component
{
	public class ReadOnlyKext
	{
		private string Name
		{
			get
			{
				return "ReadonlyDriver.kext";
			}
		}

		private string Path
		{
			get
			{
				return "/Library/Extensions/" + Name;
			}
		}

		private string SystemPlistPath
		{
			get
			{
				return Path + "/Contents/Info.plist";
			}
		}

		private string InstallerPlistPath
		{
			get
			{
				return Settings.BundlePath + "/Contents/Resources/Installer.app/Contents/Resources/" + Name + "/Contents/Info.plist";
			}
		}

		private bool IsVersionDifferent()
		{
			//check version
			Command com = new Command ("/usr/bin/diff", "\"" + SystemPlistPath + "\" \"" + InstallerPlistPath + "\"", true, true);
			string diff = com.Run ();
			return !string.IsNullOrEmpty (diff);
		}
		
		private string LegacyReadonlyKextPath
		{
			get { return "/System/Library/Extensions/ReadonlyDriver.kext"; }
		}

		/// <summary>
		/// The checks run in order and stop at the first reason found, so only that reason is
		/// logged.
		/// </summary>
		public bool InstallRequired()
		{
			if(!Directory.Exists(Path))
			{
				Log.Write("ReadonlyDriver not installed");
				return true;
			}

			if (IsVersionDifferent())
			{
				Log.Write("Installer has different ReadonlyDriver version, running installer");
				return true;
			}
			
			if (Directory.Exists(LegacyReadonlyKextPath))
			{
				Log.Write("Legacy ReadonlyDriver installed, running installer to remove it..");
				return true;
			}

			return false;
		}

	}
}
