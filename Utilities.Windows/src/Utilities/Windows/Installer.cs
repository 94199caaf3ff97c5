/*
 * Decides whether to launch an external setup program and, if so, starts View.exe with fixed
 * arguments and then ends this process. RunInstaller asks AllComponentsInstalled, which also
 * reports through an out parameter whether elevation is wanted. It returns false when nothing is
 * launched or the launch fails.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Diagnostics;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    public class Installer : IInstaller
    {
        private static readonly string SERVICE_NAME = "WSearch";
        private static readonly string SERVICE_NAME_CONTROLLER = "WSearchCtrllr";
        private static readonly int OPERATION_TIMEOUT_IN_MS = 2500;

        public bool RunInstaller()
        {
            bool AsAdmin;
            if (!AllComponentsInstalled(out AsAdmin))
            {
                return StartInstaller(AsAdmin);
            }
            else
            {
                return false;
            }
        }

        private bool StartInstaller(bool runAsAdmin)
        {
            // File.Exists resolves the relative name against the current working directory, not
            // the assembly's folder, and Process.Start uses the same name.
            if (!File.Exists("View.exe"))
            {
                // we did not find the installer
                return false;
            }

            ProcessStartInfo myProccess = new ProcessStartInfo();
            myProccess.FileName = "View.exe";
            myProccess.Arguments = "-gui -i wsctrllr -rc";
            string ourPath = Assembly.GetEntryAssembly().Location;
            try
            {
                // On major version 6 and above with runAsAdmin, the runas verb through the shell
                // requests elevation; if the user declines, Process.Start throws and false is
                // returned.
                if ((Environment.OSVersion.Version.Major >= 6) && runAsAdmin)
                {
                    myProccess.Verb = "runas";
                    myProccess.UseShellExecute = true;
                }
                Process.Start(myProccess);
                // Once the installer has started, Environment.Exit ends this process, so the
                // caller never receives the true below.
                Environment.Exit(0);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool AllComponentsInstalled(out bool AsAdmin)
        {
            if (!ServiceInstalled(out AsAdmin))
            {
                return false;
            }
            return true;
        }

        private static bool ServiceInstalled(out bool AsAdmin)
        {
            AsAdmin = false;
            return true;
        }
    }
}
