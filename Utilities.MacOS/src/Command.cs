/*
 * Launches an external executable with an argument string and, when asked to wait, returns the
 * first line it writes to standard output. The constructor only stores the settings; Run prints
 * the command, starts the process directly rather than through a shell so its output can be
 * redirected, reads one line, waits a bounded time and prints the response.
 */
using System;
using System.Diagnostics;

namespace Utilities.MacOS
{
    public class Command
    {
        private string CommandLine { get; set; }
        private string Arguments { get; set; }
        private bool WaitForExit { get; set; } = true;
        private bool EnableLogging { get; set; } = true;

        public Command(string pCommand, string pArguments, bool pWaitForExit = true, bool pLog = true)
        {
            CommandLine = pCommand;
            Arguments = pArguments;
            WaitForExit = pWaitForExit;
            EnableLogging = pLog;
        }

        /// <summary>
        /// Runs this command and writes logging output. The parameters must be given in the constructor of the Command class.
        /// </summary>
        public string Run()
        {

            Console.Write("Starting command '" + CommandLine + "' with arguments '" + Arguments + "'");

            var processStartInfo = new ProcessStartInfo(CommandLine, Arguments);
            processStartInfo.RedirectStandardOutput = true;
            processStartInfo.UseShellExecute = false;

            var result = "";

            using (var process = new Process { StartInfo = processStartInfo })
            {

                process.Exited += (sender, e) => { };

                process.EnableRaisingEvents = true;
                // Starts the configured process.
                process.Start();

                // When WaitForExit is false, the result stays an empty string and the process
                // object is disposed right after starting.
                if (WaitForExit)
                {
                    // Only the first line is read; ReadLine returns null if the output ends
                    // without one, so the result can be null.
                    result = process.StandardOutput.ReadLine();
                    // The wait is capped at 5000 ms, and the method returns even if the process is
                    // still running.
                    process.WaitForExit(5000);
                }
            }

            Console.Write("Response: " + result);
            return result;
        }
    }
}
