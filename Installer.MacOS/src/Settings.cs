using System;
using System.IO;

using Foundation;

namespace Installer.MacOS
{
	/// <summary>
	/// Static class that holds all the informations we need globally
	/// </summary>
	public static class Settings
	{
		/// <summary>
		/// ServiceBundlePath returns this same value.
		/// </summary>
		public static string BundlePath {
			get { return NSBundle.MainBundle.BundlePath; }
		}

		/// <summary>
		/// Gets the name of the app.
		/// </summary>
		/// <value>The name of the app.</value>
		public static string AppName {
			// Cached after the first lookup that returns a non-empty value; an empty lookup result
			// is retried on every call.
			get 
			{ 
				if (string.IsNullOrEmpty(_strAppName))
				{
					_strAppName = GetValue("APPNAME");
				}

				return _strAppName; 
			}
		}

		/// <summary>
		/// Gets the bundle path.
		/// </summary>
		/// <value>The bundle path.</value>
		public static string ServiceBundlePath {
			get { return NSBundle.MainBundle.BundlePath; }
		}

		/// <summary>
		/// Gets the installer path.
		/// </summary>
		/// <value>The installer path.</value>
		public static string InstallerPath {
			// Run checks whether this folder exists before doing anything else, so a bundle
			// without it skips every check.
			get { return BundlePath + "/Contents/Resources/Installer.app"; }
		}

		/// <summary>
		/// Gets the roaming app data path.
		/// </summary>
		/// <value>The roaming app data path.</value>
		public static string RoamingAppDataPath {
            // e.g. an ApplicationData folder of /Users/x/.config and an AppName of Foo give
            // /Users/x/.config/Foo.
            get { return  Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + AppName; }
		}

		/// <summary>
		/// Gets the local app data path.
		/// </summary>
		/// <value>The local app data path.</value>
		public static string LocalAppDataPath {
			get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + AppName; }
		}

		public static string RoamingDBPath {
			get { return RoamingAppDataPath + "/roaming.db"; }
		}

		public static string LocalDBPath {
			get { return LocalAppDataPath + "/local.db"; }
		}

		/// <summary>
		/// Starts sw_vers on every access. new Version throws when the output has fewer than two
		/// parts or is null.
		/// </summary>
		public static Version OSVersion {
			get { 
				Command com = new Command("sw_vers", "-productVersion", true, true);
				string strOSVersion = com.Run();
				return new Version(strOSVersion); 
			}
		}

		public static string MachineConfigPath {
			get { return "/Library/Frameworks/Mono.framework/Versions/3.8.0/etc/mono/4.5/machine.config"; }
		}

		#region Private methods

        /// <summary>
        /// The brand values come from the plist inside the bundled installer, not from the app's
        /// own Info.plist.
        /// </summary>
        private static string GetValue(string pKey)
        {
            string plistPath = BundlePath + "/Contents/Resources/Installer.app/Contents/Resources/brand.plist";

            var dictionary = NSDictionary.FromFile(plistPath);
            var key = new NSString(pKey);
            
            if (dictionary.ContainsKey(key))
            {
                // Returns null when the entry exists but is not a string.
                return dictionary.ValueForKey(key) as NSString;
            }
            else
            {
                Log.Write(String.Format("Unable to locate value '{0}' in: {1}", pKey, plistPath));
                // A missing key gives an empty string, which AppName then asks for again on the
                // next call.
                return "";
            }
		}
        #endregion

        #region private variables

		private static string _strAppName = "";

		#endregion
	}
}
