/*
 * Reports facts about the host: platform and OS release, pointer width, installed .NET Framework
 * directories and Active Directory membership. On Unix it runs the uname command with -s, -r or -m
 * and keeps the first line of output in a static field, so later queries start no new process.
 * Platform and CurrentOperatingSystem both branch first on that cached kernel name. On Windows the
 * release comes from Environment.OSVersion, and framework versions are read from folder names
 * under the system root. InitializeDomainProvider must be called before
 * IsPartOfActiveDirectoryDomain is read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace DaldeNor
{
    public class CurrentEnvironment
    {
        /// <summary>
        /// Cached output of uname -s, such as Darwin or Linux; a null or empty value makes the next
        /// call run uname again.
        /// </summary>
        private static string uname;
        private static string unameArch;
        private static string unameRelease;
        /// <summary>
        /// Set only by InitializeDomainProvider and null until then.
        /// </summary>
        private static IActiveDirectoryDomainProvider activeDirectoryProvider;
        /// <summary>
        /// Appended to the windir or SystemRoot value to locate the Framework folder.
        /// </summary>
        private const string FRAMEWORK_PATH = "\\Microsoft.NET\\Framework";
        private const string WINDIR1 = "windir";
        private const string WINDIR2 = "SystemRoot";

        public static void InitializeDomainProvider (IActiveDirectoryDomainProvider provider)
        {
            activeDirectoryProvider = provider;
        }

        public static OSPlatform Platform
        {
            get
            {
                // Any PlatformID other than Unix is reported as Windows; on Unix only the kernel
                // names Darwin and Linux are recognised, and any other name gives Unknown.
                if (Environment.OSVersion.Platform != PlatformID.Unix)
                    return OSPlatform.Windows;
                else if (Uname() == "Darwin")
                    return OSPlatform.MacOS;
                else if (Uname() == "Linux")
                    return OSPlatform.Linux;
                else
                    return OSPlatform.Unknown;
            }
        }

        public static OperatingSystem CurrentOperatingSystem
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    if (Uname() == "Darwin")
                    {
                        // The Darwin kernel major version maps to one macOS release; for example,
                        // 17.7.0 matches the "17." prefix and gives macOSHighSierra.
                        var unameRelease = UnameRelease();
                        // Null when uname printed no line.
                        if (unameRelease == null)
                            return OperatingSystem.UnknownMacOS;

                        if (CurrentEnvironment.unameRelease.StartsWith("18.", System.StringComparison.Ordinal)) return OperatingSystem.macOSMojave;
                        if (CurrentEnvironment.unameRelease.StartsWith("17.", System.StringComparison.Ordinal)) return OperatingSystem.macOSHighSierra;
                        if (CurrentEnvironment.unameRelease.StartsWith("16.", System.StringComparison.Ordinal)) return OperatingSystem.MacOSSierra;
                        if (CurrentEnvironment.unameRelease.StartsWith("15.", System.StringComparison.Ordinal)) return OperatingSystem.MacOSElCapitan;
                        if (CurrentEnvironment.unameRelease.StartsWith("14.", System.StringComparison.Ordinal)) return OperatingSystem.MacOSYosmite;
                        if (CurrentEnvironment.unameRelease.StartsWith("13.", System.StringComparison.Ordinal)) return OperatingSystem.MacOSMavericks;
                        if (CurrentEnvironment.unameRelease.StartsWith("12.", System.StringComparison.Ordinal)) return OperatingSystem.MacOSMountainLion;
                        if (unameRelease.StartsWith("11.", System.StringComparison.Ordinal)) return OperatingSystem.MacOSLion;
                        if (unameRelease.StartsWith("10.", System.StringComparison.Ordinal)) return OperatingSystem.MacOSSnowLeopard;
                        if (unameRelease.StartsWith("9.", System.StringComparison.Ordinal)) return OperatingSystem.MacOSLeopard;
                        if (unameRelease.StartsWith("8.", System.StringComparison.Ordinal)) return OperatingSystem.MacOSTiger;

                        // Kernel majors above 18 or below 8 fall through to here.
                        return OperatingSystem.UnknownMacOS;
                    }

                    if (Uname() == "Linux")
                        return OperatingSystem.Linux;

                    return OperatingSystem.UnknownUnix;
                }

                // Past this point the host is not Unix, so OSVersion alone picks the release.
                switch (Environment.OSVersion.Platform)
                {
                    case PlatformID.Win32S:
                        return OperatingSystem.Win311;

                    case PlatformID.Win32Windows:
                        // The 9x family is told apart only by minor version: 4.0 gives Win95, 4.10
                        // gives Win98 and 4.90 gives WinME.
                        switch (Environment.OSVersion.Version.Minor)
                        {
                            case 0:
                                return OperatingSystem.Win95;

                            case 10:
                                return OperatingSystem.Win98;

                            case 90:
                                return OperatingSystem.WinME;

                            default:
                                return OperatingSystem.Unknown;
                        }
                    case PlatformID.Win32NT:
                        // The NT family is keyed by major then minor version: 5.2 gives Win2K3,
                        // 6.1 gives Win7, and major 10 gives Win10 for any minor.
                        switch (Environment.OSVersion.Version.Major)
                        {
                            case 3:
                                return OperatingSystem.WinNT351;

                            case 4:
                                return OperatingSystem.WinNT4;

                            case 5:
                                switch (Environment.OSVersion.Version.Minor)
                                {
                                    case 0:
                                        return OperatingSystem.Win2K;

                                    case 1:
                                        return OperatingSystem.WinXP;

                                    case 2:
                                        return OperatingSystem.Win2K3;

                                    default:
                                        return OperatingSystem.Unknown;
                                }
                            case 6:
                                switch (Environment.OSVersion.Version.Minor)
                                {
                                    case 0:
                                        return OperatingSystem.WinVista;

                                    case 1:
                                        return OperatingSystem.Win7;

                                    case 2:
                                        return OperatingSystem.Win8;

                                    case 3:
                                        return OperatingSystem.Win81;

                                    default:
                                        return OperatingSystem.Unknown;
                                }
                            case 10:
                                return OperatingSystem.Win10;

                            default:
                                return OperatingSystem.Unknown;
                        }
                    default:
                        return OperatingSystem.Unknown;
                }
            }
        }

        //use uname to get the OSX kernel release: http://en.wikipedia.org/wiki/Uname
        private static string UnameRelease()
        {
            // Returns the cached value once a non-empty one has been read.
            if (!string.IsNullOrEmpty(unameRelease)) return unameRelease;

            // UseShellExecute must be false for standard output to be redirected and read here.
            ProcessStartInfo procStartInf = new ProcessStartInfo("uname", "-r");
            procStartInf.RedirectStandardOutput = true;
            procStartInf.UseShellExecute = false;
            using (Process proc = Process.Start(procStartInf))
            {
                proc.Start();
                // Only the first output line is kept, and the process is waited on before the
                // using block disposes it.
                unameRelease = proc.StandardOutput.ReadLine();
                proc.WaitForExit();
            }
            return unameRelease;
        }

        public static bool Is64bit()
        {
            // IntPtr size is the width of the running process, so a 32-bit process on a 64-bit OS
            // gets false.
            return Marshal.SizeOf(typeof(IntPtr)) == 8;
        }

        public static bool Is64bitMac()
        {
            // Asks the kernel through uname, so the answer does not depend on process width; any
            // value other than x86_64 gives false.
            return UnameArch() == "x86_64";
        }

        //use uname to get the architecture the OS is running on
        private static string UnameArch()
        {
            // Same caching rule as UnameRelease, here for the machine hardware name.
            if (!string.IsNullOrEmpty(unameArch)) return unameArch;

            ProcessStartInfo procStartInf = new ProcessStartInfo("uname", "-m");
            procStartInf.RedirectStandardOutput = true;
            procStartInf.UseShellExecute = false;
            using (Process proc = Process.Start(procStartInf))
            {
                proc.Start();
                unameArch = proc.StandardOutput.ReadLine();
                proc.WaitForExit();
            }
            return unameArch;
        }

        //use uname to determine what underlying OS we're on
        //I don't trust Environment.OSVersion.Platform due to Mono bug #464090
        //https://bugzilla.novell.com/show_bug.cgi?id=464090
        private static string Uname()
        {
            // Same caching rule, here for the kernel name that Platform and CurrentOperatingSystem
            // compare against.
            if (!string.IsNullOrEmpty(uname)) return uname;

            ProcessStartInfo procStartInf = new ProcessStartInfo("uname", "-s");
            procStartInf.RedirectStandardOutput = true;
            procStartInf.UseShellExecute = false;
            using (Process proc = Process.Start(procStartInf))
            {
                proc.Start();
                uname = proc.StandardOutput.ReadLine();
                proc.WaitForExit();
            }
            return uname;
        }

        public static string InstalledDotNetFrameWorks
        {
            get
            {
                // Any exception becomes returned text holding the message and stack trace, so
                // callers get a string either way and should not treat it as a version list.
                try
                {
                    return GetDotNetVersions(GetDotNetInstallationPath());
                }
                catch (Exception exception)
                {
                    return "Error occurred while detecting frameworks: " +
                           exception.Message + Environment.NewLine + exception.StackTrace;
                }
            }
        }

        private static string GetDotNetVersions(string installationPath)
        {
            var frameWorks = "";
            // Only subfolders whose names start with v are taken, in the order
            // Directory.GetDirectories returns them.
            var directories = Directory.GetDirectories(installationPath, "v*");
            foreach (var directory in directories)
            {
                // Adding 2 skips the last backslash and the leading v: ...\Framework\v4.0.30319
                // yields 4.0.30319, and each version is followed by a newline.
                int position = directory.LastIndexOf("\\") + 2;
                frameWorks += directory.Substring(position, directory.Length - position);
                frameWorks += Environment.NewLine;
            }

            return frameWorks;
        }

        private static string GetDotNetInstallationPath()
        {
            // windir is tried first, then SystemRoot; if both are empty, the result is just the
            // relative Framework suffix.
            var windowsSystemFolder = Environment.GetEnvironmentVariable(WINDIR1);
            if (string.IsNullOrEmpty(windowsSystemFolder))
                windowsSystemFolder = Environment.GetEnvironmentVariable(WINDIR2);
            return windowsSystemFolder + FRAMEWORK_PATH;
        }

        /// <summary>
        /// Reading this before InitializeDomainProvider has been called throws a
        /// NullReferenceException, because the provider field is still null.
        /// </summary>
        public static bool IsPartOfActiveDirectoryDomain => activeDirectoryProvider.IsPartOfActiveDirectoryDomain;
    }
}
