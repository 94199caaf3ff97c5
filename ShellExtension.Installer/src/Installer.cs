/*
 * Registers or unregisters a fixed list of handler assemblies one at a time through Runner, which
 * throws when the registration tool fails. Each failure is written to both standard output and
 * standard error and sets the exit code to 1. The loop then moves on, so the remaining assemblies
 * are still tried.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace ShellExtension.Installer
{
    public static class Installer
    {
        /// <summary>
        /// Bare file names that Runner resolves against the executable's folder. Install and
        /// UnInstall walk this same sequence, so a name added here is covered by both.
        /// </summary>
        static IEnumerable<string> Overlays
        {
            get
            {
                yield return "ShellExtension.Disconnected.dll";
                yield return "ShellExtension.Error.dll";
                yield return "ShellExtension.Ignored.dll";
                yield return "ShellExtension.InSync.dll";
                yield return "ShellExtension.Syncing.dll";
                yield return "ShellExtension.WaitingForSync.dll";
                yield return "ShellExtension.Locked.dll";
                yield return "ShellExtension.ContextMenu.dll";
            }
        }

        public static void Install()
        {
            foreach (string overlay in Overlays)
            {
                try
                {
                    Runner.DoInstall(overlay);
                }
                catch (Exception ex)
                {
                    // Sets the failure code but keeps going; Main exits with it.
                    Environment.ExitCode = 1;

                    Console.WriteLine(ex);
                    Console.Error.WriteLine(ex);
                }
            }
        }
        public static void UnInstall()
        {
            foreach (var overlay in Overlays)
            {
                try
                {
                    Runner.DoUnInstall(overlay);
                }
                catch (Exception ex)
                {
                    Environment.ExitCode = 1;

                    Console.WriteLine(ex);
                    Console.Error.WriteLine(ex);
                }
            }
        }
    }
}
