/*
 * On Windows, ignore rules are loaded once, when the singleton is first built, from a
 * semicolon-separated IgnoreFiles policy registry value. Current-user keys are searched before
 * local-machine ones. Each entry yields a regex for the file watcher and a pattern prefixed "Path
 * " or "Name ". Loading failures are reported rather than thrown.
 */
namespace BelnoZo.Business
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	using BelnoZo.Branding;

	using DaldeNor;

	using Utilities;

	public class SystemIgnoreFactory : CachedFactory<SystemIgnore>
	{
		public static ICachedFactory<SystemIgnore> _objFactory;

		public static ICachedFactory<SystemIgnore> getInstance()
		{
			if (_objFactory == null)
			{
				// Exceptions are caught inside the loader, so the factory is stored even when
				// loading fails.
				var factory = new SystemIgnoreFactory();
				factory.addRegistrySystemIgnores();
				_objFactory = factory;
			}
			return _objFactory;
		}

		private void addRegistrySystemIgnores()
		{
			if (CurrentEnvironment.Platform == DaldeNor.OSPlatform.Windows)
			{
				try
				{
					var localKeyCU = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format("Software\\Policies\\{0}", BrandSettings.PolicyRegPath));
					if (localKeyCU == null || localKeyCU.GetValue("IgnoreFiles") == null)
					{
						localKeyCU = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format("Software\\Policies\\{0}", BrandSettings.PolicyRegPath));
					}
					if (BrandSettings.AppName == "braberia HyperDrive")
					{
						if (localKeyCU == null || localKeyCU.GetValue("IgnoreFiles") == null)
						{
							localKeyCU = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(string.Format("Software\\Policies\\{0}", "ExampleVendor\\HyperDrive"));
							if (localKeyCU == null || localKeyCU.GetValue("IgnoreFiles") == null)
							{
								localKeyCU = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format("Software\\Policies\\{0}", "ExampleVendor\\HyperDrive"));
							}
						}
					}

					if (localKeyCU != null)
					{
						// A value that isn't a string makes this cast throw, which the catch below
						// reports.
						var val = (string)localKeyCU.GetValue("IgnoreFiles");
						if (!String.IsNullOrEmpty(val))
						{
							var ignores = new List<SystemIgnore>();
							// Blank entries are dropped, but kept entries are not trimmed, so
							// "*.tmp; ;logs\*.bak" gives "*.tmp" and "logs\*.bak".
							foreach (var ign in val.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(s => !String.IsNullOrWhiteSpace(s)))
							{
								var newIgnore = Create();
								ignores.Add(newIgnore);
								newIgnore.FSWatcherPattern = DaldeNor.Wildcard.WildcardToRegex(ign);
								var temp = ign.Replace(Path.DirectorySeparatorChar.ToString(), "/");
								while (temp.StartsWith("/"))
									temp = temp.Remove(0, 1);

								if (temp.Contains("/")) newIgnore.UnisonPattern = "Path " + temp; else newIgnore.UnisonPattern = "Name " + temp;
							}
							// All new entries reach onObjectsUpdated together in one batch.
							onObjectsUpdated(ignores);
						}
					}
				}
				catch (Exception ex)
				{
					Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.Unknown, "Unable to add SystemIgnores from Registry", ex);
				}
			}
		}
	}
}
