/*
 * Works out which platform and operating system release the process is running on, and lists the
 * installed .NET Framework folder names on Windows. On Unix it runs the uname tool as a child
 * process. Each uname call caches its first line of output in a static field, so Platform,
 * CurrentOperatingSystem and Is64bitMac share one result per option for the life of the process.
 * On Windows it reads Environment.OSVersion instead. The framework listing builds a path from the
 * Windows directory environment variables and turns any failure into returned text rather than an
 * exception.
 */
using System;
using OSPlatform = DaldeNor.OSPlatform;
using OperatingSystem = DaldeNor.OperatingSystem;

namespace Utils
{
    public class CurrentEnvironment
    {
        #region  Fields

        /// <summary>
        /// Hold the first output line of uname -s, -m and -r; each stays null until its method
        /// first runs, and is then shared by every caller because the fields are static.
        /// </summary>
        private static string uname;
        private static string unameArch;
        private static string unameRelease;
        /// <summary>
        /// Appended directly to the Windows directory value, so it must begin with a backslash to
        /// form ...\Microsoft.NET\Framework.
        /// </summary>
        private const string FRAMEWORK_PATH = "\\Microsoft.NET\\Framework";
        /// <summary>
        /// Environment variable names tried in this order by GetDotNetInstallationPath.
        /// </summary>
        private const string WINDIR1 = "windir";
        private const string WINDIR2 = "SystemRoot";

        #endregion  Fields

        #region  Properties

        /// <summary>
        /// Gets the platform.
        /// </summary>
        /// <value>The platform.</value>
        public static OSPlatform Platform
        {
            get
            {
                // Any PlatformID other than Unix is reported as Windows, without checking which
                // Windows family it is.
                if (Environment.OSVersion.Platform != PlatformID.Unix)
                {
                    return OSPlatform.Windows;
                }
                else if (Uname() == "Darwin")
                {
                    return OSPlatform.MacOS;
                }
                else if (string.Equals(Uname(), "linux", StringComparison.OrdinalIgnoreCase))
                {
                    return OSPlatform.Linux;
                }

                // Reached for a Unix system whose uname -s is neither exactly Darwin nor linux in
                // any letter case.
                return OSPlatform.Unknown;
            }
        }

        /// <summary>
        /// Gets the current operating system.
        /// </summary>
        /// <value>The current operating system.</value>
        public static OperatingSystem CurrentOperatingSystem
        {
            get
            {
                // Only this Unix branch starts uname; the Windows branch below uses only the
                // version numbers in Environment.OSVersion.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    if (Uname() == "Darwin")
                    {
                        // UnameRelease can return the following:
                        // Version | Release
                        //   8.x   | Mac OSX Tiger
                        //   9.x   | Mac OSX Leopard
                        //   10.x  | Mac OSX Snow Leopard
                        //   11.x  | Mac OSX Lion
                        //   12.x  | (aka Darwin) Mac OSX Mountain Lion
                        //   13.x  | (aka Darwin) Mac OSX Mavericks
                        //   14.x  | (aka Darwin) Mac OSX Yosmite
                        //   15.x  | (aka Darwin) Mac OSX EL Capitan
                        //   16.x  | (aka Darwin) Mac OSX Sierra
                        //   17.x  | (aka Darwin) Mac OSX High Sierra
                        //   18.x  | (aka Darwin) Mac OSX Mojave

                        string release = UnameRelease();

                        // ReadLine returns null when uname writes nothing, which gives
                        // UnknownMacOS instead of a null dereference in the checks below.
                        if (release == null)
                        {
                            return OperatingSystem.UnknownMacOS;
                        }

                        // Each check matches the major number followed by a dot, so 18.2 matches
                        // here while 180.1 or 1.8 fall through. The field holds the same string as
                        // release once UnameRelease has returned.
                        if (unameRelease.StartsWith("18.", StringComparison.Ordinal))
                        {
                            return OperatingSystem.macOSMojave;
                        }
                        else if (unameRelease.StartsWith("17.", StringComparison.Ordinal))
                        {
                            return OperatingSystem.macOSHighSierra;
                        }
                        else if (unameRelease.StartsWith("16.", StringComparison.Ordinal))
                        {
                            return OperatingSystem.MacOSSierra;
                        }
                        else if (unameRelease.StartsWith("15.", StringComparison.Ordinal))
                        {
                            return OperatingSystem.MacOSElCapitan;
                        }
                        else if (unameRelease.StartsWith("14.", StringComparison.Ordinal))
                        {
                            return OperatingSystem.MacOSYosmite;
                        }
                        else if (unameRelease.StartsWith("13.", StringComparison.Ordinal))
                        {
                            return OperatingSystem.MacOSMavericks;
                        }
                        else if (unameRelease.StartsWith("12.", StringComparison.Ordinal))
                        {
                            return OperatingSystem.MacOSMountainLion;
                        }
                        else if (release.StartsWith("11.", StringComparison.Ordinal))
                        {
                            return OperatingSystem.MacOSLion;
                        }
                        else if (release.StartsWith("10.", StringComparison.Ordinal))
                        {
                            return OperatingSystem.MacOSSnowLeopard;
                        }
                        else if (release.StartsWith("9.", StringComparison.Ordinal))
                        {
                            return OperatingSystem.MacOSLeopard;
                        }
                        else if (release.StartsWith("8.", StringComparison.Ordinal))
                        {
                            return OperatingSystem.MacOSTiger;
                        }

                        // A Darwin major number below 8 or above 18 ends here.
                        return OperatingSystem.UnknownMacOS;
                    }
                    else if (string.Equals(Uname(), "linux", StringComparison.OrdinalIgnoreCase))
                    {
                        return OperatingSystem.Linux;
                    }

                    // Unix systems other than Darwin and Linux.
                    return OperatingSystem.UnknownUnix;
                }

                switch (Environment.OSVersion.Platform)
                {
                    case PlatformID.Win32S:
                        return OperatingSystem.Win311;

                    case PlatformID.Win32Windows:
                        // Windows 95, 98 and ME are told apart only by the minor version: 0, 10
                        // and 90.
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
                        // For example, version 6.1 takes case 6 and then minor 1, giving Win7; any
                        // major of 10 gives Win10 whatever its minor number.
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

        #endregion  Properties

        #region  Methods

        /// <summary>
        /// Unames the release.
        /// </summary>
        /// <returns></returns>
        private static string UnameRelease()
        {
            // A null or empty field counts as not cached, so if uname printed an empty line it is
            // started again on the next call.
            if (!string.IsNullOrEmpty(unameRelease))
            {
                return unameRelease;
            }

            // UseShellExecute must be false for RedirectStandardOutput to work; uname is started
            // directly, and only the first line it prints is kept.
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("uname", "-r");

            startInfo.RedirectStandardOutput = true;
            startInfo.UseShellExecute = false;

            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(startInfo))
            {
                // The output is read before WaitForExit so the child can finish writing; waiting
                // first could block if the pipe buffer filled.
                unameRelease = process.StandardOutput.ReadLine();

                process.WaitForExit();
            }

            return unameRelease;
        }

        public static bool Is64bit()
        {
            // IntPtr is 8 bytes only in a 64-bit process, so this reports the bitness of the
            // running process rather than of the operating system.
            return System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr)) == 8;
        }

        public static bool Is64bitMac()
        {
            // True only for the exact machine name x86_64; any other name uname -m prints returns
            // false.
            return UnameArch() == "x86_64";
        }

        private static string UnameArch()
        {
            if (!string.IsNullOrEmpty(unameArch))
            {
                return unameArch;
            }

            // Same cache-then-start pattern as UnameRelease, using uname -m.
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("uname", "-m");

            startInfo.RedirectStandardOutput = true;
            startInfo.UseShellExecute = false;

            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(startInfo))
            {
                unameArch = process.StandardOutput.ReadLine();

                process.WaitForExit();
            }

            return unameArch;
        }

        /// <summary>
        /// Unames this instance.
        /// </summary>
        /// <returns></returns>
        private static string Uname()
        {
            if (!string.IsNullOrEmpty(uname))
            {
                return uname;
            }

            // Same pattern again with uname -s, whose value Platform and CurrentOperatingSystem
            // compare against Darwin and linux.
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("uname", "-s");

            startInfo.RedirectStandardOutput = true;
            startInfo.UseShellExecute = false;

            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(startInfo))
            {
                uname = process.StandardOutput.ReadLine();

                process.WaitForExit();
            }

            return uname;
        }

        public static string InstalledDotNetFrameWorks
        {
            get
            {
                try
                {
                    // Returns the version names separated by newlines; on any exception it returns
                    // the message and stack trace as text, so callers never see the exception.
                    return GetDotNetVersions(GetDotNetInstallationPath());
                }
                catch (Exception ex)
                {
                    return "Error occurred while detecting frameworks: " + ex.Message + Environment.NewLine + ex.StackTrace;
                }
            } // get.
        } // InstalledDotNetFrameWorks

        private static string GetDotNetVersions(string installationPath)
        {
            string result = "";

            // Only subfolders whose names begin with v are listed, and the call throws if the
            // folder does not exist; the property above turns that into text.
            foreach( string option in System.IO.Directory.GetDirectories(installationPath, "v*") )
            {
                // Adding 2 skips the last backslash and the leading v: for ...\Framework\vX the
                // result is X.
                int index = option.LastIndexOf("\\") + 2;

                result += option.Substring(index, option.Length - index);
                // Every name is followed by a newline, including the last one.
                result += Environment.NewLine;
            } // Next item
            
            return result;
        } // GetDotNetVersions

        private static string GetDotNetInstallationPath()
        {
            // windir is tried first and SystemRoot only when it is null or empty; if both are
            // missing, the null concatenates as empty and the result is the constant alone.
            string systemPath = Environment.GetEnvironmentVariable(WINDIR1);
            
            if( string.IsNullOrEmpty(systemPath) )
            {
                systemPath = Environment.GetEnvironmentVariable(WINDIR2);
            } // End if
            
            return systemPath + FRAMEWORK_PATH;
        } // GetDotNetInstallationPath

        #endregion  Methods
    } // CurrentEnvironment
}
