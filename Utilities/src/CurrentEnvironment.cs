/*
 * Identifies the running platform, operating system release, process bitness and installed .NET
 * Framework directories. On Unix it runs the uname tool once for the kernel name and once for the
 * release, and caches each first output line in a static field that later calls reuse. On other
 * platforms it maps Environment.OSVersion's PlatformID and major and minor version numbers to the
 * OperatingSystem enum. Framework versions come from the folder names under the Windows
 * directory's Microsoft.NET\Framework path, found through the windir or SystemRoot environment
 * variable.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

public enum OSPlatform {
    MacOS,
    Windows,
    Linux,
    Unknown
}

public enum OperatingSystem {
    Linux,
    MacOSTiger,
    MacOSLeopard,
    MacOSSnowLeopard,
    Unknown,
    UnknownMacOS,
    UnknownUnix,
    Win311,
    Win95,
    Win98,
    WinME,
    WinNT351,
    WinNT4,
    Win2K,
    WinXP,
    Win2K3,
    WinVista,
    Win7
}

namespace Utilities {
    public class CurrentEnvironment {
        private const string FRAMEWORK_PATH = "\\Microsoft.NET\\Framework";
        private const string WINDIR1 = "windir";
        private const string WINDIR2 = "SystemRoot";

        #region Private Members

        /// <summary>
        /// Holds the first output line of "uname -s". While it is null or empty, the next uname()
        /// call starts the process again.
        /// </summary>
        static string _strUname;
        /// <summary>
        /// Holds the first output line of "uname -r", cached the same way as _strUname.
        /// </summary>
        static string _strUnameRelease;

        #endregion

        #region Environment Properties

        public static OSPlatform Platform {
            get {
                // Any PlatformID other than Unix is reported as Windows, so uname is only run on
                // Unix.
                if (Environment.OSVersion.Platform != PlatformID.Unix)
                    return OSPlatform.Windows;
                if (uname() == "Darwin")
                    return OSPlatform.MacOS;
                if (uname() == "Linux")
                    return OSPlatform.Linux;
                return OSPlatform.Unknown;
            }
        }

        public static OperatingSystem CurrentOperatingSystem {
            get {
                if (Environment.OSVersion.Platform == PlatformID.Unix) {
                    if (uname() == "Darwin") {
                        // The release is the kernel version, matched by its major prefix. For
                        // example, "10.8.0" starts with "10." and gives MacOSSnowLeopard, and
                        // "11.0.0" gives UnknownMacOS.
                        string release = unameRelease();

                        // ReadLine returns null when uname wrote no line, which is why every
                        // prefix test checks for null first.
                        if ((release != null) && release.StartsWith("9."))
                            return OperatingSystem.MacOSLeopard;

                        if ((release != null) && release.StartsWith("10."))
                            return OperatingSystem.MacOSSnowLeopard;


                        if ((release != null) && release.StartsWith("8."))
                            return OperatingSystem.MacOSTiger;
                        return OperatingSystem.UnknownMacOS;
                    }
                    if (uname() == "Linux")
                        return OperatingSystem.Linux;
                    return OperatingSystem.UnknownUnix;
                }
                switch (Environment.OSVersion.Platform) {
                    case PlatformID.Win32S:
                        return OperatingSystem.Win311;
                    case PlatformID.Win32Windows:
                        // Win32Windows is told apart by minor version only: 0 gives Win95, 10
                        // gives Win98 and 90 gives WinME. For example, version 4.10 gives Win98.
                        int minor = Environment.OSVersion.Version.Minor;
                        switch (minor) {
                            case 90:
                                return OperatingSystem.WinME;
                            case 0:
                                return OperatingSystem.Win95;
                            case 10:
                                return OperatingSystem.Win98;
                            default:
                                return OperatingSystem.Unknown;
                        }
                    case PlatformID.Win32NT:
                        // NT releases map by major and then minor version. For example, 5.1 gives
                        // WinXP and 6.1 gives Win7, while any major version other than 3, 4, 5 or
                        // 6 gives Unknown.
                        int major = Environment.OSVersion.Version.Major;
                        switch (major) {
                            case 3:
                                return OperatingSystem.WinNT351;
                            case 5:
                                // minor is declared in the Win32Windows section, but all switch
                                // sections share one scope, so it is reassigned here before it is
                                // read.
                                minor = Environment.OSVersion.Version.Minor;
                                switch (minor) {
                                    case 1:
                                        return OperatingSystem.WinXP;
                                    case 0:
                                        return OperatingSystem.Win2K;
                                    case 2:
                                        return OperatingSystem.Win2K3;
                                    default:
                                        return OperatingSystem.Unknown;
                                }
                            case 6:
                                switch (Environment.OSVersion.Version.Minor) {
                                    case 0:
                                        return OperatingSystem.WinVista;
                                    case 1:
                                        return OperatingSystem.Win7;
                                    default:
                                        return OperatingSystem.Unknown;
                                }
                            case 4:
                                return OperatingSystem.WinNT4;
                            default:
                                return OperatingSystem.Unknown;
                        }
                    default:
                        return OperatingSystem.Unknown;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads only the first line of redirected output and then waits for exit. Reading before
        /// waiting keeps uname from blocking on a full output pipe.
        /// </summary>
        private static string unameRelease() {
            if (!string.IsNullOrEmpty(_strUnameRelease)) {
                return _strUnameRelease;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo("uname", "-r");
            startInfo.RedirectStandardOutput = true;
            startInfo.UseShellExecute = false;
            // An exception from Process.Start, for example when uname cannot be found, is not
            // caught here and reaches the Platform or CurrentOperatingSystem caller.
            using (Process process = Process.Start(startInfo)) {
                _strUnameRelease = process.StandardOutput.ReadLine();
                process.WaitForExit();
            }
            return _strUnameRelease;
        }

        public static bool is64bit() {
            // Measures the pointer size of the current process, so a 32-bit process on a 64-bit
            // system returns false.
            return Marshal.SizeOf(typeof (IntPtr)) == 8;
        }


        /// <summary>
        /// Same pattern as unameRelease with "-s", which yields a kernel name such as "Darwin" or
        /// "Linux" for the checks above.
        /// </summary>
        private static string uname() {
            if (!string.IsNullOrEmpty(_strUname)) {
                return _strUname;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo("uname", "-s");
            startInfo.RedirectStandardOutput = true;
            startInfo.UseShellExecute = false;
            using (Process process = Process.Start(startInfo)) {
                _strUname = process.StandardOutput.ReadLine();
                process.WaitForExit();
            }
            return _strUname;
        }

        /// <summary>
        /// Returns one version per line. Any exception, such as a missing Framework folder, is
        /// turned into an error text with the message and stack trace instead of being thrown.
        /// </summary>
        public static string InstalledDotNetFrameWorks {
            get {
                try {
                    string installationPath = getDotNetInstallationPath();
                    return getDotNetVersions(installationPath);
                }
                catch (Exception ex) {
                    return "Error occurred while detecting frameworks: " + ex.Message + System.Environment.NewLine +
                           ex.StackTrace;
                }
            }
        }


        private static string getDotNetVersions(string installationPath) {
            string returnvalue = "";
            // Only subdirectories whose names start with "v" are taken, in the order
            // GetDirectories returns them.
            string[] dirs = System.IO.Directory.GetDirectories(installationPath, "v*");
            int index;
            foreach (string dir in dirs) {
                // Adding 2 skips the last backslash and the leading "v". For example,
                // "C:\Windows\Microsoft.NET\Framework\v4.0.30319" yields "4.0.30319". Each version
                // is followed by a newline, and the result is empty if no folder matches.
                index = dir.LastIndexOf("\\") + 2;
                returnvalue += dir.Substring(index, (dir.Length - index));
                returnvalue += System.Environment.NewLine;
            }
            return returnvalue;
        }

        private static string getDotNetInstallationPath() {
            // Tries windir first and falls back to SystemRoot. If both are missing, the null
            // concatenates as empty, leaving the relative path "\Microsoft.NET\Framework".
            string windir = System.Environment.GetEnvironmentVariable(WINDIR1);

            if (string.IsNullOrEmpty(windir)) {
                windir = System.Environment.GetEnvironmentVariable(WINDIR2);
            }
            return (windir + FRAMEWORK_PATH);
        }

        #endregion
    }
}
