/*
 * Resolves named settings, letting Windows policy registry values override cached Setting objects.
 * Lookup order is the registry, then a language-suffixed cached entry, then the plain cached
 * entry, and finally a new setting saved with the given default. Cache scans run from the end, so
 * later duplicates win. updateByName skips names that policy fixes in the registry.
 */
namespace BelnoZo.Business
{
	using System;
	using System.Collections.Generic;

	using ErrorHandling;

	using Logging;

	using BelnoZo.Branding;

	using DaldeNor;

	using Utilities;

	public class SettingFactory : CachedFactory<Setting>, ISettingFactory
	{
		protected ILog Log = LogManager.GetClassLogger(typeof(SettingFactory));
		public static ISettingFactory _objFactory = null;

		public static ISettingFactory getInstance()
		{
			if (_objFactory == null)
			{
				_objFactory = new SettingFactory();
			}
			return _objFactory;
		}

		public Setting getByName(string strName)
		{
			for (int nIndex = CachedObjects.Count - 1; nIndex >= 0; nIndex--)
			{
				if (CachedObjects[nIndex].Name.Equals(strName))
				{
					return CachedObjects[nIndex];
				}
			}
			return null;
		}

		public Setting getByName(string sName, bool bLocalized, string sDefaultValue)
		{
			var setting = getByNameOriginal(sName, bLocalized, sDefaultValue);
			// A found setting may still hold a null Value. It is filled with the default and
			// saved.
			if (setting.Value == null)
			{
				setting.Value = sDefaultValue;
				this.Update(setting);
			}
			return setting;
		}

		/// <summary>
		/// Maps each setting name to the registry value read for it; for example, "PollInterval" is
		/// read from "NotifierInterval". Names not listed here never come from the registry.
		/// </summary>
		private static readonly Dictionary<string, string> _dicRegistrySettings = new Dictionary<string, string> { { "MaxLogLength", "MaxLogLength" }, { "MaxLogSize", "MaxLogSize" }, { "LogBackups", "MaxLogBackups" }, { "MaxExpiryDays", "MaxExpiryDays" }, { "ForcePrideRiaExpiry", "ForcePrideRiaExpiry" }, { "ForceFolderLinkExpiry", "ForceFolderLinkExpiry" }, { "InviteCheckAllowInvite", "AllowInviteDefault" }, { "InviteCheckReadOnly", "ReadOnlyDefault" }, { "InviteCheckAllowFolderLink", "FolderLinkDefault" }, { "HideAccountsInMenu", "HideAccounts" }, { "ShortcutsEnabled", "CreateShortCuts" }, { "CheckForUpdates", "CheckForUpdates" }, { "Language", "Language" }, { "PollInterval", "NotifierInterval" }, { "EnableWorkspaceCreation", "AllowCreateFileserver" }, { "EnableWorkspaceRename", "AllowRenameFileserver" }, { "EnableNotifications", "AllowNotifications" }, { "AllowInviteGuests", "AllowInviteGuests" }, { "AllowGuestPermissions", "AllowGuestPermissions" }, { "EnableFileserverRemoval", "AllowRemoveFileserver" }, { "EnableNewFileserverPopup", "AllowFileserverPopup" }, { "AllowActivateFileserverWizard", "AllowFileserverWizard" }, { "DataDir", "DefaultCacheLocation" }, { "DefaultWindowsVirtualDriveType", "DefaultDriveType" }, { "LocalDiskSpaceThresholdPercentage", "LocalDiskSpaceThresholdPercentage" }, { "LocalDiskSpaceTimer", "LocalDiskSpaceTimer" }, {"AllowImportAsWebDrive", "DriveTypeOptionEnabled" }, { "MountForAllUsers", "MountForAllUsers" }, { "ConfigDir", "ConfigLocation" }, { "AutoSolveConflicts", "AutoSolveConflicts" }, { "AllowFolderSync", "AllowFolderSync" }, { "LogLevel", "LogLevel" }, { "ServerHostname", "ServerHostname" }, { "ForceLegacySync", "ForceLegacySync" } };
		public string getRegistryValue(string sName)
		{
			if (CurrentEnvironment.Platform == DaldeNor.OSPlatform.Windows)
			{
				string sValue = null;
				if (_dicRegistrySettings.ContainsKey(sName))
				{
					try
					{
						// The current-user policy key is checked before the local-machine one; the
						// first key holding the value wins.
						var localKeyCU = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format("Software\\Policies\\{0}", BrandSettings.PolicyRegPath));
						if (localKeyCU == null || localKeyCU.GetValue(_dicRegistrySettings[sName]) == null)
						{
							localKeyCU = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format("Software\\Policies\\{0}", BrandSettings.PolicyRegPath));
						}
						// For one specific brand app name only, two further policy paths are
						// tried, current user and then local machine.
						if (BrandSettings.AppName == "braberia HyperDrive")
						{
							if (localKeyCU == null || localKeyCU.GetValue(_dicRegistrySettings[sName]) == null)
							{
								localKeyCU = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format("Software\\Policies\\{0}", "ExampleVendor\\HyperDrive"));
								if (localKeyCU == null || localKeyCU.GetValue(_dicRegistrySettings[sName]) == null)
								{
									localKeyCU = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format("Software\\Policies\\{0}", "ExampleVendor\\HyperDrive"));
								}
							}
						}

						if (localKeyCU != null && localKeyCU.GetValue(_dicRegistrySettings[sName]) != null)
						{
							// ToString turns numeric registry values into decimal text, and
							// environment variables are expanded, so "%TEMP%\logs" becomes a full
							// path.
							var val = localKeyCU.GetValue(_dicRegistrySettings[sName]).ToString();
							// Whitespace-only values count as unset, except for ServerHostname. An
							// empty ServerHostname still reads as unset to the IsNullOrEmpty
							// checks in getByNameOriginal and isFixed, but spaces count as set.
							if (!String.IsNullOrWhiteSpace(val) || (sName == "ServerHostname" && val != null))
							{
								sValue = Environment.ExpandEnvironmentVariables(val);
							}
						}
					}
					catch (Exception)
					{
					}
				}
				return sValue;
			}
			return null;
		}

		private Setting getByNameOriginal(string sName, bool bLocalized, string sDefaultValue)
		{
			var sValue = getRegistryValue(sName);
			if (!String.IsNullOrEmpty(sValue))
			{
				// A registry value is returned as a fresh Setting without Update, so the policy
				// value overrides the cached one.
				var registrySetting = Create();
				registrySetting.Name = sName;
				registrySetting.Value = sValue;
				return registrySetting;
			}
			// For example, sName "Greeting" with Settings.Language rendering as "de" looks for
			// "Greeting_de" before "Greeting". "Language" itself is never suffixed.
			if (bLocalized && !sName.Equals("Language"))
			{
				var strName = String.Format("{0}_{1}", sName, Settings.Language.ToString());
				for (int nIndex = CachedObjects.Count - 1; nIndex >= 0; nIndex--)
				{
					var o = CachedObjects[nIndex];
					if (o.Name.Equals(strName))
					{
						return o;
					}
				}
			}

			for (int nIndex = CachedObjects.Count - 1; nIndex >= 0; nIndex--)
			{
				var o = CachedObjects[nIndex];

				if (o.Name.Equals(sName))
				{
					return o;
				}
			}
			{
				var newSetting = Create();
				newSetting.Name = sName;
				newSetting.Value = sDefaultValue;
				this.Update(newSetting);
				return newSetting;
			}
		}

		public void updateByName(string sName, string sValue)
		{
			// Passing sValue as the default means a missing setting is created already holding
			// sValue, so nothing more is written below.
			var setting = getByName(sName, false, sValue);

			// ServerHostname is saved every time, even when unchanged or fixed by policy.
			if (sName == "ServerHostname")
			{
				this.Update(setting);
				return;
			}

			if (!string.Equals(setting.Value, sValue) && !isFixed(sName))
			{
				setting.Value = sValue;
				this.Update(setting);
			}
		}

		public void forceUpdateByName(string sName, string sValue)
		{
			// Same as updateByName but without the ServerHostname branch, so here ServerHostname
			// is written only when it has changed and is not fixed.
			var setting = getByName(sName, false, sValue);

			if (!string.Equals(setting.Value, sValue) && !isFixed(sName))
			{
				setting.Value = sValue;
				this.Update(setting);
			}
		}

		public bool isFixed(string pKeyName)
		{
			var value = getRegistryValue(pKeyName);
			if (!string.IsNullOrEmpty(value))
			{
				return true;
			}
			return false;
		}
	}
}
