/*
 * Runs an external program with the given arguments and returns the first line it writes to
 * standard output, optionally logging the command and that response. The other components use it
 * to call system tools.
 */
using System.Diagnostics;

namespace Installer.MacOS
{
	public class Command
	{
		private string CommandLine
		{
			get;
			set;
		}

		private string Arguments
		{
			get;
			set;
		}

		private bool WaitForExit
		{
			get;
			set;
		} = true;

		private bool EnableLogging
		{
			get;
			set;
		} = true;

		public Command(string pCommand, string pArguments, bool pWaitForExit = true, bool pLog = true)
		{
			this.CommandLine = pCommand;
			this.Arguments = pArguments;
			this.WaitForExit = pWaitForExit;
			this.EnableLogging = pLog;
		}

		public string Run()
		{
			if (EnableLogging)
			{
				Log.Write("Starting command '" + CommandLine + "' with arguments '" + Arguments + "'");
			}

			// Standard output can only be redirected when UseShellExecute is false.
			ProcessStartInfo start = new ProcessStartInfo(CommandLine, Arguments);
			start.RedirectStandardOutput = true;
			start.UseShellExecute = false;
		
			var sRetVal = "";
			using (var p = Process.Start (start)) 
			{
				p.Exited += (sender, e) => 
				{
				};
				p.EnableRaisingEvents = true;
				// When not waiting, output is never read and the empty string is returned.
				if (WaitForExit) 
				{
					System.IO.StreamReader reader = p.StandardOutput;
					// Only the first line is kept, and ReadLine yields null if the program writes
					// nothing, so callers can get null. WaitForExit then gives up after 5000 ms
					// without stopping the process.
					sRetVal = reader.ReadLine ();
					p.WaitForExit (5000);
				}
			}

			if (EnableLogging)
			{
				Log.Write("Response: " + sRetVal);
			}

			return sRetVal;
		}
	}
}
