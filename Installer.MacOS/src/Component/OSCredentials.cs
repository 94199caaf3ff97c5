/*
 * Computes the path of the .mono keypairs folder under the user's application data directory,
 * joining the parts with the platform separator.
 */
using System;
using System.IO;
using System.Xml.XPath;

namespace Installer.MacOS.Component
{
	public class OSCredentials
	{
		private static string ConfigDir
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + ".mono" + Path.DirectorySeparatorChar + "keypairs";
			}
		}

		public void Install()
		{
		}

	}
		
}
