/*
 * Command-line tool that installs or removes the SolFS disk and file-system drivers through
 * SolFSStorage. With "/i" it compares the driver files in the working directory against the copies
 * in the Windows drivers folder, and installs only when a pair differs. With "/u" it uninstalls.
 * An install failure sets exit code 1, while an IOException during uninstall is read as nothing
 * being installed.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;

using SolFSDrv;

namespace InstallSolFS
{
	class InstallSolFS
	{
		static void Main(string[] CmdArgs)
		{
			// Exactly one argument is accepted; anything else, including no arguments, prints
			// usage and leaves the exit code at 0.
			if (CmdArgs.Length == 1 && CmdArgs[0] == "/u") {
				uninstallDrivers ();
			} else if (CmdArgs.Length == 1 && CmdArgs[0] == "/i") {
				installDrivers ();
			} else {
				Console.WriteLine ("This tool can be used to install or remove the SolFS drivers, needed for DorneVio.");
				Console.WriteLine ("Usage:");
				Console.WriteLine ("");
				Console.WriteLine ("Uninstall: /u");
				Console.WriteLine ("Install: /i");
			}
		}

		/// <summary>
		/// Returns false only when the names, the version resource fields, the length and the
		/// last-write time all match; any mismatch asks for a reinstall.
		/// </summary>
		private static bool isDifferentVersion(string file1Path, string file2Path){
			if (!File.Exists (file1Path) || !File.Exists (file1Path))
				return true;
			
			// A name mismatch returns before any version data is read.
			if (Path.GetFileName (file1Path)!=Path.GetFileName (file2Path))
				return true;

			FileVersionInfo info1 = FileVersionInfo.GetVersionInfo(file1Path);
			FileVersionInfo info2 = FileVersionInfo.GetVersionInfo(file2Path);


			if (!info1.FileVersion.Equals (info2.FileVersion) || !info1.ProductVersion.Equals (info2.ProductVersion) || 
				!info1.IsDebug.Equals(info2.IsDebug) || !info1.SpecialBuild.Equals (info2.SpecialBuild) || 
				!info1.PrivateBuild.Equals (info2.PrivateBuild) || !info1.IsPreRelease.Equals (info2.IsPreRelease))
				return true;
	
			FileInfo file1Info = new FileInfo (file1Path);
			FileInfo file2Info = new FileInfo (file2Path);

			// Matching version strings can still come from a rebuilt file, so size and timestamp
			// are compared too.
			if (!file1Info.Length.Equals (file2Info.Length) || !file1Info.LastWriteTime.Equals (file2Info.LastWriteTime))
				return true;
			
			return false;
		}

		public static String DiskDriver
		{
			get {
				// The path is relative, so the file is looked up in the current working directory;
				// a missing file throws instead of returning.
				string drivPath = "soldisk.sys";
				if (File.Exists(drivPath))
					return drivPath;

				throw new Exception("DiskDriver file soldisk.sys not found!");
			}
		}

		public static String FSDriver
		{
			get {
				string drivPath = "solfs.sys";
				if (File.Exists(drivPath))
					return drivPath;

				throw new Exception("Filesystem Driver file solfs.sys not found!");
			}
		}

		public static String InstalledDiskDriver
		{
			get {
				// Returns empty instead of throwing, so a driver that is not installed flows into
				// the comparison rather than raising an error here.
				string drivPath = Environment.GetEnvironmentVariable ("windir") + @"\system32\drivers\soldisk.sys";
				if (File.Exists(drivPath))
					return drivPath;

				return string.Empty;
			}
		}
		public static String InstalledFSDriver
		{
			get {
				string drivPath = Environment.GetEnvironmentVariable ("windir") + @"\system32\drivers\solfs.sys";
				if (File.Exists(drivPath))
					return drivPath;

				return string.Empty;
			}
		}


		static void installDrivers()
		{

			// If either driver pair differs, both drivers are reinstalled together; the DiskDriver
			// and FSDriver getters run before the try block.
			if (isDifferentVersion( InstallSolFS.DiskDriver, InstallSolFS.InstalledDiskDriver) || isDifferentVersion( InstallSolFS.FSDriver, InstallSolFS.InstalledFSDriver))
			{
				//drivers aren't installed, or not the same version as the installer being used, therefore install the drivers from this version
				try
				{
					bool restart;
					//install the drivers
					SolFSStorage.InstallDrivers(InstallSolFS.DiskDriver, InstallSolFS.FSDriver, out restart, "DorneVio");
					// The restart flag comes from InstallDrivers; success is reported either way.
					if (restart)
						Console.WriteLine("System restart is required before you can mount SolFS storages"); 
						
					Console.WriteLine("The SolFS Drivers have been installed.");
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
					Environment.ExitCode = 1;
				}
			}
			else
			{
				Console.WriteLine("No change required. The provided SolFS drivers have already been installed.");
			}
		}
		
		private static void uninstallDrivers()
		{
			try
			{
				//uninstall the drivers
				bool restart;
				// Passes the same product name string as the install call.
				SolFSStorage.UninstallDrivers(out restart, "DorneVio");
				if (restart)
					Console.WriteLine("System restart is required before you can replace or remove the drivers"); 
					
				Console.WriteLine("The SolFS Drivers have been uninstalled.");
			}
			catch (System.IO.IOException)
			{
				Console.WriteLine("The drivers are not installed ==> skipping uninstall");
				//no sol fs drivers were installed, so ignore this error
			}


		}

	}
}
