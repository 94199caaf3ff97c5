/*
 * Installs and removes the SolFS disk drivers for a brand, and removes that brand's SolFS icon,
 * reporting each step on the console. CabFile finds solfs.cab beside the running assembly and
 * throws if it is absent. InstallDir resolves the Windows system32\drivers folder. Both values
 * feed SolFSStorage.Install and Uninstall, and every operation builds its registration name from
 * the brand.
 */
using System;
using System.IO;
using System.Reflection;
using SolFSDrv;

namespace InstallSolFSV5 {
    public class Installer {
        public static string TeamIcon => "TeamFileserver.ico";

        public static string CabFile {
            get {
                // The cab is looked up next to the executing assembly, not in the working
                // directory.
                String file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "solfs.cab");
                if (File.Exists(file)) {
                    return file;
                }

                Console.WriteLine("DiskDriver file solfs.cab not found!: " + file);
                throw new Exception("DiskDriver file solfs.cab not found!: " + file);
            }
        }

        public static string InstallDir {
            get {
                // If windir is unset, the null concatenates as empty and the resulting
                // root-relative path is checked like any other.
                String dir = System.Environment.GetEnvironmentVariable("windir") + "\\system32\\drivers\\";
                if (Directory.Exists(dir)) {
                    return dir;
                }

                // The empty string is passed on to Install or Uninstall as is; no caller checks
                // for it.
                return String.Empty;
            }
        }

        public static void installDrivers(string brand) {
            try {
                uint restart = 0;
                // The same brand + "-solfs-5" name must be used by uninstallDrivers and
                // uninstallIcon, or they act on a different registration. Exceptions here are
                // printed, not rethrown; a failed install sets the process exit code to 1.
                SolFSDrv.SolFSStorage.Install(CabFile, brand + "-solfs-5", InstallDir, false, 0x00020000 | 0x00000006, out restart);
                // A nonzero restart still counts as installed; only a notice is printed.
                if (restart != 0) {
                    Console.WriteLine("System restart is required before you can mount SolFS storages");
                }

                Console.WriteLine("The SolFS Drivers have been installed.");
            }
            catch (Exception ex) {
                Console.WriteLine(ex.Message);
                Environment.ExitCode = 1;
            }
        }

        public static void uninstallDrivers(string brand) {
            uint restart = 0;
            // With no try/catch here, a missing cab or a failing Uninstall throws to the caller
            // and the exit code is not set.
            SolFSDrv.SolFSStorage.Uninstall(CabFile, brand + "-solfs-5", InstallDir, out restart);
            if (restart != 0) {
                Console.WriteLine("System restart is required before you can replace or remove the drivers");
            }

            Console.WriteLine("The SolFS Drivers have been uninstalled.");
        }

        public static void uninstallIcon(String brand) {
            try {
                // Initialize must run with the registration name before the icon can be queried or
                // removed.
                SolFSDrv.SolFSStorage.Initialize(brand + "-solfs-5");
                // For brand "Team" this gives "Team-TeamIconWin".
                var icon_name = String.Format("{0}-TeamIconWin", brand);
                bool restart_required = false;
                // A missing icon is skipped, not treated as an error; restart_required stays false
                // and the success message is still printed.
                if (SolFSDrv.SolFSStorage.IsIconInstalled(icon_name)) {
                    SolFSDrv.SolFSStorage.UninstallIcon(icon_name, out restart_required);
                }

                if (restart_required) {
                    Console.WriteLine("System restart is required before you can mount SolFS icon");
                }

                Console.WriteLine("The SolFS icon has been uninstalled.");
            }
            catch (Exception ex) {
                // Unlike installDrivers, a failure here leaves the exit code unchanged.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
