/*
 * Extracts a bundled tar.gz of trusted certificates into the user's .mono certs Trust directory.
 * It first creates that directory with mkdir -p through Command if it is missing.
 */
using System;
using System.IO;
using System.Xml.XPath;
using Foundation;

namespace Installer.MacOS.Component
{
	public class Certificate
	{
		private string CertificatePath
		{
			get{ return Path.Combine(Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData), ".mono", "certs", "Trust"); }
		}

		public void Install()
		{
			if (!Directory.Exists(CertificatePath))
			{
				Command com1 = new Command("/bin/mkdir", "-p '" + CertificatePath + "'", true, true);
				com1.Run();
			}

			// Extraction runs on every Install call, not only when the directory had to be
			// created.
			Command com2 = new Command("/usr/bin/tar", "-xzf '" + Settings.BundlePath + "/Contents/Resources/Installer.app/Contents/Resources/trustedCerts.tar.gz' -C '" + CertificatePath + "'", true, true);
			com2.Run();
		}
    }
}
