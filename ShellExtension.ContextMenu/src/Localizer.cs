/*
 * A singleton fetches localized strings after setting the current thread's culture from the
 * language stored in the user's registry.
 */
using System;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;
using BelnoZo.Branding;
using ShellExtension.Logger;

namespace ShellExtension.ContextMenu {
	public class Localizer {
		public static Localizer Instance { get; private set; }

		private Localizer() { }

		static Localizer() {
			Instance = new Localizer();
		}

		/// <summary>
		/// Stays en-US only when reading throws, as with a missing key. A missing value returns
		/// null, which SetCulture then rejects and logs.
		/// </summary>
		public static string Language {
			get {
				string language = "en-US";
				try {
					language = (string)Registry.CurrentUser.OpenSubKey(@"Software\" + BrandSettings.AppDisplayName).GetValue("Language");
				}
				catch {
				}
				return language;
			}
		}

		/// <summary>
		/// The culture is reset on every call, so each lookup follows the current registry value. A
		/// null lookup result becomes an empty string.
		/// </summary>
		public string GetLocalizedString(string text) {
			SetCulture(Language);

			string res = Properties.LocalizedStrings.getString(text);
			if (res != null)
				return res;
			else
				return res = "";
		}

		private void SetCulture(string pCulture) {
			try {
				Thread.CurrentThread.CurrentUICulture = new CultureInfo(pCulture);
				Thread.CurrentThread.CurrentCulture = new CultureInfo(pCulture);
			}
			catch (Exception ex) {
				BRABERIALog.log(ex);
			}
		}
	}
}
