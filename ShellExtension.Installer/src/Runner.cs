/*
 * Runs RegAsm against one handler assembly per call, with register arguments for install or /u for
 * removal. Both paths build a Process and pass it to DoProcess, which fills in the shared start
 * settings and relays the tool's output and error lines as they arrive. It then waits for the tool
 * to exit and throws on a non-zero exit code, so the caller can record the failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ShellExtension.Installer
{
    public static class Runner
    {
        /// <summary>
        /// Uses the Framework64 folder on a 64-bit OS and Framework otherwise; for example,
        /// C:\Windows on 64-bit gives C:\Windows\Microsoft.NET\Framework64\v4.0.30319\RegAsm.exe.
        /// </summary>
        public static readonly string REGASM =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows),
            $"Microsoft.NET\\Framework{(Environment.Is64BitOperatingSystem ? "64" : "")}\\v4.0.30319\\RegAsm.exe");

        /// <summary>
        /// Handler assemblies are looked up beside the running executable, not in the current
        /// working directory.
        /// </summary>
        static readonly string ExePath =
            Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

        public static void DoInstall(string overlayHandler)
        {
            using (var installprocess = new Process())
            {
                Console.WriteLine($"Installing {overlayHandler}");
                // The path is quoted so that a folder name with spaces stays a single argument.
                installprocess.StartInfo.Arguments = $"\"{Path.Combine(ExePath, overlayHandler)}\" /register /tlb /codebase";

                DoProcess(installprocess);
            }
        }

        public static void DoUnInstall(string overlayHandler)
        {
            using (var installprocess = new Process())
            {
                Console.Write($"Removing {overlayHandler}");
                installprocess.StartInfo.Arguments = $"/u \"{Path.Combine(ExePath, overlayHandler)}\"";

                DoProcess(installprocess);
            }
        }

        static void DoProcess(System.Diagnostics.Process installProcess)
        {
            installProcess.StartInfo.Verb = "runas";
            installProcess.StartInfo.FileName = REGASM;
            installProcess.StartInfo.UseShellExecute = false;
            installProcess.StartInfo.RedirectStandardOutput = true;
            installProcess.StartInfo.RedirectStandardError = true;
            installProcess.StartInfo.CreateNoWindow = true;
            installProcess.ErrorDataReceived += new System.Diagnostics.DataReceivedEventHandler(exec_ErrorDataReceived);
            installProcess.OutputDataReceived += new System.Diagnostics.DataReceivedEventHandler(exec_DataReceived);
            installProcess.EnableRaisingEvents = true;
            installProcess.Start();
            // Reading starts only after Start, and both streams are drained before WaitForExit, so
            // a full pipe cannot stall the tool.
            installProcess.BeginOutputReadLine();
            installProcess.BeginErrorReadLine();
            installProcess.WaitForExit();
            if (installProcess.ExitCode != 0)
            {
                throw new Exception($"Unexpected result ({installProcess.ExitCode}) from {installProcess.StartInfo.FileName} {installProcess.StartInfo.Arguments}");
            }

        }

        static void exec_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            Console.Error.WriteLine(e.Data);
        }

        static void exec_DataReceived(object sender, DataReceivedEventArgs e)
        {
            Console.WriteLine(e.Data);
        }
    }
}
