/*
 * Console tool that installs or removes the SolFS and callback filter driver files shipped beside
 * the executable. Main picks the mode from the first argument, and an optional second argument
 * sets the brand. Install runs a local comparison step, then the InstallSolFSV5 installer with the
 * brand, then the callback filter step. Each comparison pairs a driver file next to the assembly
 * with the copy under windir's system32\drivers. The bundled-path properties throw when a file is
 * absent, while the installed-path properties return an empty string instead.
 */
using CbFlt;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;


namespace InstallSolFS
{
    class InstallSolFS
    {
        /// <summary>
        /// "/u" is checked first and returns, so "/u" never reaches the install branch. For
        /// example, "/u Acme" uninstalls with brand Acme, "/i" installs with the default brand, and
        /// any other input prints usage.
        /// </summary>
        static void Main(string[] CmdArgs)
        {
            string brand = "DorneVio";
            // Only exactly two arguments override the brand, so "/i Acme extra" keeps the default.
            if (CmdArgs.Length == 2)
                brand = CmdArgs[1];

            if (CmdArgs.Length >= 1)
                if (CmdArgs[0] == "/u")
                {
                    uninstallDrivers(brand);
                    return;
                }

            if (CmdArgs.Length >= 1)
                if (CmdArgs[0] == "/i")
                {
                    installDrivers();
                    // The brand only reaches this V5 step; the other two install steps ignore it.
                    InstallSolFSV5.Installer.installDrivers(brand);
                    installCallBackDrivers();
                    return;
                }
            Console.WriteLine("This tool can be used to install or remove the SolFS drivers, needed for DorneVio.");
			Console.WriteLine("Usage:");
			Console.WriteLine("");
			Console.WriteLine("Uninstall: /u");
			Console.WriteLine("Install: /i");
        }

        /// <summary>
        /// The callback filter is installed under a fixed name, not the brand, and a failure sets
        /// process exit code 1. A missing cbfltfs4.sys throws from CallBackDriver while the
        /// condition is evaluated, before the try is entered, so this method does not catch that
        /// exception.
        /// </summary>
        private static void installCallBackDrivers()
        {
            bool needReboot = false;
            if (isDifferentVersion(CallBackDriver, InstalledCallBackDriver))
            {
                try
                {
                    CallbackFilter.InstallDriver(CallBackDriver, "DorneVio", ref needReboot);
                    if (needReboot)
                    {
                        Console.WriteLine("System restart is required before you can mount SolFS storages");
                    }

                    Console.WriteLine("The CallBackFS Drivers have been installed.");
                }
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
					Environment.ExitCode = 1;
				}
			}
		}


        /// <summary>
        /// Returns true when the bundled file should be installed, checking the cheap name
        /// comparison before reading version resources and file metadata.
        /// </summary>
        private static bool isDifferentVersion(string file1Path, string file2Path)
        {
            if (!File.Exists(file1Path) || !File.Exists(file1Path))
            {
                return true;
            }

            // same file name?
            if (Path.GetFileName(file1Path) != Path.GetFileName(file2Path))
            {
                return true;
            }

            // same FileVersionInfo?
            FileVersionInfo File1Ver = FileVersionInfo.GetVersionInfo(file1Path);
            FileVersionInfo File2Ver = FileVersionInfo.GetVersionInfo(file2Path);

            // Any mismatch in these version-resource fields counts as a different build, including
            // a debug versus release flag.
            if (!File1Ver.FileVersion.Equals(File2Ver.FileVersion)   ||
                !File1Ver.ProductVersion.Equals(File2Ver.ProductVersion) ||
                !File1Ver.IsDebug.Equals(File2Ver.IsDebug) ||
                !File1Ver.SpecialBuild.Equals(File2Ver.SpecialBuild) ||
                !File1Ver.PrivateBuild.Equals(File2Ver.PrivateBuild) ||
                !File1Ver.IsPreRelease.Equals(File2Ver.IsPreRelease)
                )
            {
                return true;
            }

            // same FileInfo?
            FileInfo file1Info = new FileInfo(file1Path);
            FileInfo file2Info = new FileInfo(file2Path);

            // Files with equal version info still differ if their sizes do, or if only their write
            // times differ, as with a rebuilt file that kept its version.
            if (!file1Info.Length.Equals(file2Info.Length))
            {
                return true;
            }

            if (!file1Info.LastWriteTime.Equals(file2Info.LastWriteTime))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resolved against the folder of the executing assembly, not the working directory. A
        /// missing file is printed and then thrown, so callers never receive a path to a missing
        /// file.
        /// </summary>
        public static string CallBackDriver
        {
            get
            {
                var CallBackFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "cbfltfs4.sys");
                if (File.Exists(CallBackFile))
                {
                    return CallBackFile;
                }
                Console.WriteLine("DiskDriver file cbfltfs4.sys not found!: " + CallBackFile);
                throw new Exception("DiskDriver file cbfltfs4.sys not found!: " + CallBackFile);
            }
        }

        public static string DiskDriver
        {
			get
			{
				var DiskDriverFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "soldisk.sys");
				if (File.Exists(DiskDriverFile))
				{
					return DiskDriverFile;
				}
                Console.WriteLine("DiskDriver file soldisk.sys not found!: " + DiskDriverFile);
				throw new Exception("DiskDriver file soldisk.sys not found!: " + DiskDriverFile);
			}
		}
		public static string FSDriver
		{
			get
			{
				var FSDriverFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "solfs.sys");
				if (File.Exists(FSDriverFile))
				{
					return FSDriverFile;
				}
                Console.WriteLine("DiskDriver file solfs.sys not found!: " + FSDriverFile);
				throw new Exception("DiskDriver file solfs.sys not found!: " + FSDriverFile);
			}
		}

        /// <summary>
        /// Returns the system copy's path or an empty string. If windir is unset, the null
        /// concatenates as empty, giving a path rooted at the current drive.
        /// </summary>
        public static string InstalledDiskDriver
		{
			get
            {
				var systemPath = Environment.GetEnvironmentVariable("windir");
				systemPath = systemPath + "\\system32\\drivers\\soldisk.sys";
                if (File.Exists(systemPath))
                {
                    return systemPath;
                }
                return string.Empty;
            }
        }


        public static string InstalledCallBackDriver
		{
			get
            {
                var callBackPath = Environment.GetEnvironmentVariable("windir");
                callBackPath = callBackPath + "\\system32\\drivers\\cbfltfs4.sys";
                if (File.Exists(callBackPath))
                {
                    return callBackPath;
                }
                return string.Empty;
            }
        }

        public static string InstalledFSDriver
		{
			get
			{
                var fsPath = Environment.GetEnvironmentVariable("windir");
				fsPath = fsPath + "\\system32\\drivers\\solfs.sys";
				if (File.Exists(fsPath))
				{
					return fsPath;
				}
				return string.Empty;
			}
		}


		/// <summary>
		/// Compares both the disk and filesystem drivers, and one mismatch is enough to take the
		/// install branch. The messages printed depend only on this comparison.
		/// </summary>
		private static void installDrivers()
        {
            if (isDifferentVersion(DiskDriver, InstalledDiskDriver) ||
				isDifferentVersion(FSDriver, InstalledFSDriver))
            {
				try
				{
					bool needReboot = false;
					if (needReboot)
					{
						Console.WriteLine("System restart is required before you can mount SolFS storages");
					}

					Console.WriteLine("The SolFS Drivers have been installed.");
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
			}
			else
			{
				Console.WriteLine("No change required. The provided SolFS drivers have already been installed.");
			}

		}

		/// <summary>
		/// Runs three removal steps in order and ORs each step's reboot flag into one result.
		/// </summary>
		private static void uninstallDrivers(string brand)
		{
			try
			{
                var needReboot = false;
                try
                {
                    var needReboot1 = false;
                    needReboot |= needReboot1;
                }
                catch (System.IO.IOException ex)
                {
                    Console.WriteLine("Solfs: The drivers are not installed ==> skipping uninstall");
                    Console.WriteLine("Exception: {0}", ex);
                    // Each step rethrows its IOException to the outer bare catch, which ends the
                    // method silently. Later steps and the final messages are then skipped.
                    throw ex;
                }

                try
                {
                    var needReboot2 = false;
                    // The callback filter is removed under the fixed name "DorneVio", not under
                    // the brand argument. Only the SolFSV5 step receives the brand.
                    CallbackFilter.UninstallDriver("DorneVio", ref needReboot2);
                    needReboot |= needReboot2;
                }
                catch (System.IO.IOException ex)
                {
                    Console.WriteLine("Callback: The drivers are not installed ==> skipping uninstall");
                    Console.WriteLine("Exception: {0}", ex);
                    throw ex;
                }

                try
                {
                    var needReboot3 = false;
                    InstallSolFSV5.Installer.uninstallDrivers(brand);
                    needReboot |= needReboot3;
                }
                catch (System.IO.IOException ex)
                {
                    Console.WriteLine("SolfsV5: The drivers are not installed ==> skipping uninstall");
                    Console.WriteLine("Exception: {0}", ex);
                    throw ex;
                }

                // Of the three step flags, only needReboot2 is set by a called method, so only the
                // callback step can trigger this message.
                if (needReboot)
                {
                    Console.WriteLine("System restart is required before you can replace or remove the drivers");
                }
                Console.WriteLine("The SolFS Drivers have been uninstalled.");
			}
			catch
			{
			}
        }
    }
}
