/*
 * Command-line entry point that picks install or uninstall from the first argument and exits with
 * whatever exit code those runs left.
 */
using System;
using System.IO;

namespace ShellExtension.Installer
{
    class Program
    {
        static void Main(string[] args)
        {
            // Only warns: execution continues, so each later RegAsm launch would throw, be caught
            // by Installer and set the exit code to 1.
            if (!File.Exists(Runner.REGASM))
            {
                Console.WriteLine("ERROR .NET 4.5 not properly installed!");
                Console.Error.WriteLine("ERROR .NET 4.5 not properly installed!");
            }
            if (args.Length == 0)
            {
                ShowOptions();
            }
            else
            {
                // Trimming spaces, dashes and both slash kinds lets "i", "-i", "/i" and "\i"
                // select the same action; for example "--u " becomes "u". Any other option does
                // nothing and exits with 0.
                switch (args[0].Trim(' ', '-', '\\', '/'))
                {
                    case "i":
                        Installer.Install();
                        break;
                    case "u":
                        Installer.UnInstall();
                        break;
                    default:
                        break;
                }
            }
            // Exits with Environment.ExitCode, which a failure sets to 1.
            Environment.Exit(Environment.ExitCode);
        }

        private static void ShowOptions()
        {
            Console.WriteLine("(Un)Register tool for shell icon overlay");
            Console.WriteLine();
            Console.WriteLine("\tuse command:");
            Console.WriteLine("\t\\i: Install icon overlay handlers");
            Console.WriteLine("\t\\u: Uninstall icon overlay handlers");
            Console.WriteLine();
        }
    }
}
