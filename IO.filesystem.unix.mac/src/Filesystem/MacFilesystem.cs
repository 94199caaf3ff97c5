/*
 * Implements the filesystem operations on macOS by running command-line tools and AppKit calls.
 * Free space and mount points come from df, run through /bin/sh with the path passed in an
 * environment variable. Volume renames go through diskutil. Read-only and delete protection use a
 * helper executable from the app bundle, called with start, stop, add or remove. Each helper call
 * builds a Process, sends both output streams to the two logging handlers, starts it, begins async
 * reads and blocks until it exits. Failed df queries are caught and turned into sentinel results,
 * but failures in helper launches reach the caller.
 */
using System;
using System.IO;
using System.Diagnostics;
using AppKit;
using Foundation;
using Logging;
using IO.Path;
using System.Collections.Generic;
using BelnoZo.Branding;
using IO.Filesystem;

namespace IO.filesystem.unix.mac.Filesystem
{
	public class MacFilesystem : IFilesystem
	{
		/// <summary>
		/// A single static logger shared by every instance. The helper's output and error lines and
		/// failed icon updates are written here.
		/// </summary>
		private static readonly ILog log = LogManager.GetClassLogger (typeof(MacFilesystem));

		/// <summary>
		/// The path is passed to the shell through this environment variable, not spliced into the
		/// command text, so quotes or $ in a path are never interpreted.
		/// </summary>
		private const string QueryPathVariable = "FS_QUERY_PATH";

		public static string BrandedAppName = "";
		public static string BrandedAppExeName = "";

		public void ExitReadOnlyDrive ()
		{
			// Runs the helper once for the process name itself and once for the name with the
			// suffix _compiled.
			string[] dirs = { String.Empty, "_compiled" };
			// Each pass waits for its helper process to exit before the next starts, so the two
			// remove calls run in order. For a process named App, the helper first gets remove
			// 'App' and then remove 'App_compiled'.
			foreach (string path in dirs)
			{
				var cmd = new Process();
				
				var parentProcessName = Process.GetCurrentProcess().ProcessName;
				
				cmd.StartInfo.FileName = ReadonlyHelper;
				cmd.StartInfo.Arguments = string.Format("remove '{0}{1}'", parentProcessName, path);
				cmd.StartInfo.UseShellExecute = false;
				cmd.StartInfo.RedirectStandardError = true;
				cmd.StartInfo.RedirectStandardOutput = true;
				// Handlers are attached before Start so that no line is missed once the
				// asynchronous reads begin.
				cmd.OutputDataReceived += p_OutputDataReceived;
				cmd.ErrorDataReceived += p_ErrorDataReceived;
				
				log.Debug ("Starting process: "+cmd.StartInfo.FileName+" '"+cmd.StartInfo.Arguments+"'");
				cmd.Start();
				// These calls must follow Start. They begin the background reads that raise the
				// two handlers line by line.
				cmd.BeginOutputReadLine();
				cmd.BeginErrorReadLine();
				// WaitForExit with no timeout also waits for the redirected asynchronous output to
				// drain, so all helper lines are logged before the method returns.
				cmd.WaitForExit();
			}
		}

		public long GetAvailableSpace (string drivePath)
		{
			try
			{
				// Takes column 4 (available, in 1K blocks) from the second df line and multiplies
				// by 1024 to get bytes. For example, 2048 becomes 2097152. Returns -1 on any
				// failure.
				ProcessStartInfo psi = new ProcessStartInfo("/bin/sh", "-c \"echo $(($(df -ki \\\"$" + QueryPathVariable + "\\\" | awk {' print $4 '} | sed -n 2p) * 1024))\"");
				// A null path is passed as an empty string rather than leaving the variable unset.
				psi.EnvironmentVariables[QueryPathVariable] = drivePath ?? string.Empty;
				psi.RedirectStandardOutput = true;
				psi.UseShellExecute = false;
				string output = "";
				using (Process process = Process.Start(psi))
				{
					process.Exited += (object sender, EventArgs e) =>
					{
						;
					};
					process.EnableRaisingEvents = true;
					// The shell prints a single number, so only the first line is read before
					// waiting for exit.
					output = process.StandardOutput.ReadLine();
					process.WaitForExit();
				}
				
				// ReadLine returns null when there is no output, and long.Parse rejects null and
				// non-numeric text. Either case lands in the catch block and yields -1.
				return long.Parse(output);
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
				if (ex.InnerException != null)
				Console.WriteLine(ex.InnerException.Message);
			}
			return -1;
		}

		public int GetAvailableSpacePercentage (string drivePath)
		{
			try
			{
				// Reads column 5 (capacity %) from the second df line and returns the free
				// percentage. For example, 73% used returns 27. The value 101 marks failure, since
				// it is outside 0 to 100.
				ProcessStartInfo psi = new ProcessStartInfo("/bin/sh", "-c \"df -i \\\"$" + QueryPathVariable + "\\\" | awk {' print $5 '} | sed -n 2p\"");
				if(psi != null)
				{
					psi.EnvironmentVariables[QueryPathVariable] = drivePath ?? string.Empty;
					psi.RedirectStandardOutput = true;
					psi.UseShellExecute = false;
					string output = "";
					using (Process process = Process.Start(psi))
					{
						process.Exited += (object sender, EventArgs e) =>
						{
							;
						};
						process.EnableRaisingEvents = true;
						// Reads all the output, which includes a trailing newline. int.Parse
						// allows surrounding whitespace, so "73\n" still parses once the percent
						// sign is removed.
						output = process.StandardOutput.ReadToEnd();
						output = output.Replace("%", string.Empty);

						process.WaitForExit();
					}
					return 100 - int.Parse(output);
				}

				return 101;
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
			return 101;
		}

		public long GetDirectorySize(IPath path)
		{
			return 0;
		}

		public string GetDriveRoot (IPath path)
		{
			// Resolves the mount point from the absolute form of the path.
			return GetDriveRoot (path.Absolute);
		}

		public string GetDriveRoot (string path)
		{
			try
			{
				// Column 9 of df -i on macOS is the mount point, for example "/". If the output
				// does not start with "/", or the lookup fails, the input path is returned
				// unchanged.
				ProcessStartInfo psi = new ProcessStartInfo("/bin/sh", "-c \"df -i \\\"$" + QueryPathVariable + "\\\" | awk {' print $9 '} |sed -n 2p\"");
				psi.EnvironmentVariables[QueryPathVariable] = path ?? string.Empty;
				psi.RedirectStandardOutput = true;
				psi.UseShellExecute = false;
				string output = "";
				using (Process process = Process.Start(psi))
				{
					process.Exited += (object sender, EventArgs e) =>
					{
						;
					};
					process.EnableRaisingEvents = true;
					output = process.StandardOutput.ReadLine();
					process.WaitForExit();
				}
				
				// If df printed nothing, output is null and StartsWith throws. That is caught
				// below, so the input path is returned.
				if(!output.StartsWith("/"))
				{
					// Not longer a valid drive path
					throw new Exception("Incorrect result from mountpoint: "+output);
				}
				
				return output;
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
				if (ex.InnerException != null)
				Console.WriteLine(ex.InnerException.Message);
			}

			// Returned on any failure. A failed lookup therefore looks the same as a path that is
			// itself a mount point.
			return path;
		}


		public string GetFilePathFromResources(string fileName) {
				// Joins the name to the main bundle's resource folder. ReadonlyHelper uses this to
				// find the helper executable.
				return System.IO.Path.Combine (NSBundle.MainBundle.ResourcePath, fileName);
		}

		public string GetMountDir ()
		{
			// Adds a trailing separator. For example, HOME /Users/u and app name Brand give
			// /Users/u/Brand/.
			return $"{InternalGetMountDir ()}{System.IO.Path.DirectorySeparatorChar}";
		}

		public string GetMountDir(string label) {
			// Path.Combine returns the label alone if the label is rooted, so a label such as /x
			// bypasses the mount folder.
			return System.IO.Path.Combine (InternalGetMountDir (), label);
		}

		private string InternalGetMountDir() {
			return System.IO.Path.Combine (Environment.GetEnvironmentVariable ("HOME"), BrandSettings.AppName);
		}

		public string GetResourceFolder ()
		{
			return NSBundle.MainBundle.ResourcePath;
		}

		public void LockPath(IPath path)
		{		
			string absolutePath = path.Absolute;
			// Trailing separators are removed, so the helper receives /a/b rather than /a/b/.
			absolutePath = PathHelper.EnsurePathDoesNotEndsWithDirectorySeparator (path.Absolute);
				
			var cmd = new Process ();
			
			// Uses the same start verb as SetAccessToPath for a read-only entry and as the first
			// step of SetDeleteProtection.
			cmd.StartInfo.FileName = ReadonlyHelper;
			// The path is wrapped in single quotes with embedded quotes escaped, so the helper
			// receives it as one literal argument.
			cmd.StartInfo.Arguments = string.Format("start '{0}'", EscapeSingleQuoted(absolutePath));
			cmd.StartInfo.UseShellExecute = false;
			cmd.StartInfo.RedirectStandardError = true;
			cmd.StartInfo.RedirectStandardOutput = true;
			cmd.OutputDataReceived += p_OutputDataReceived;
			cmd.ErrorDataReceived += p_ErrorDataReceived;
			log.Debug ("Starting process: "+cmd.StartInfo.FileName+" '"+cmd.StartInfo.Arguments+"'");
			cmd.Start();
			cmd.BeginOutputReadLine();
			cmd.BeginErrorReadLine();
			cmd.WaitForExit();
		}

		public bool RenameDisk (string oldLabel, string newLabel)
		{
			return RenameDiskUsingDiskUtil (oldLabel, newLabel);
		}

		public bool RenameDiskUsingDiskUtil(string oldLabel, string newLabel) {
			try {
				// Success means diskutil wrote something to stdout. An exception, or empty output,
				// counts as failure.
				return !string.IsNullOrEmpty (StartDiskUtil ($"rename \"{EscapeDoubleQuoted (oldLabel)}\" \"{EscapeDoubleQuoted (newLabel)}\""));
			} catch (Exception) {
				return false;
			}
		}

		private string StartDiskUtil(string args) {

			// diskutil is given by bare name, so it is found through the PATH of this process.
			var processStartInfo = new ProcessStartInfo();
			processStartInfo.FileName = "diskutil";
			processStartInfo.Arguments = args;
			processStartInfo.ErrorDialog = true;

			if (processStartInfo != null)
			{
				processStartInfo.UseShellExecute = false;
				processStartInfo.CreateNoWindow = false;

				return ExecuteCommand (processStartInfo);
				}

			return string.Empty;
		}

		/// <summary>
		/// Reads stdout to the end before waiting, so a full pipe cannot stall the child process.
		/// stderr is not redirected, so diskutil error text is not included in the result.
		/// </summary>
		private string ExecuteCommand(ProcessStartInfo processStartInfo) {
			var output = string.Empty;

			processStartInfo.RedirectStandardOutput = true;

			using (var process = Process.Start(processStartInfo))
			{
				output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
			}
			
			return output;
		}

		private static string EscapeSingleQuoted(string value)
		{
			// Turns ' into '\'' so the value can sit inside a single-quoted argument. For example,
			// a'b becomes a'\''b.
			return value?.Replace("'", "'\\''");
		}

		private static string EscapeDoubleQuoted(string value)
		{
			// Backslashes are escaped before quotes, so the backslashes added for quotes are not
			// doubled again.
			return value?.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		public void ResetAccessToPath(IPath path)
		{
			string absolutePath = path.Absolute;
			absolutePath = PathHelper.EnsurePathDoesNotEndsWithDirectorySeparator (path.Absolute);

			var cmd = new Process ();
			
			cmd.StartInfo.FileName = ReadonlyHelper;
			// The stop verb undoes the start that LockPath issues. UnlockPath reaches this method
			// directly.
			cmd.StartInfo.Arguments = string.Format("stop '{0}'", EscapeSingleQuoted(absolutePath));

			cmd.StartInfo.UseShellExecute = false;
			cmd.StartInfo.RedirectStandardError = true;
			cmd.StartInfo.RedirectStandardOutput = true;
			cmd.OutputDataReceived += p_OutputDataReceived;
			cmd.ErrorDataReceived += p_ErrorDataReceived;
			
			log.Debug ("Starting process: "+cmd.StartInfo.FileName+" '"+cmd.StartInfo.Arguments+"'");
			cmd.Start();
			cmd.BeginOutputReadLine();
			cmd.BeginErrorReadLine();
			cmd.WaitForExit();
		}

		public string ReadonlyHelper
		{
			get
			{
				// Recomputed from the bundle on every access, not cached.
				return GetFilePathFromResources ("ReadonlyHelper");
			}
		}

		public void SetAccessToPath(PathAccessInfo pPathAccessInfo)
		{
			string absolutePath = pPathAccessInfo.Path.Absolute;

			// Remove ending / char
			while(absolutePath.EndsWith("/"))
				absolutePath = absolutePath.Substring(0, absolutePath.Length - 1);

			var cmd = new Process();

			cmd.StartInfo.FileName = ReadonlyHelper;
			// A read-only entry sends start and any other entry sends stop, the same verbs that
			// LockPath and ResetAccessToPath use.
			cmd.StartInfo.Arguments = string.Format("{0} '{1}'", pPathAccessInfo.IsReadOnly ? "start" : "stop", EscapeSingleQuoted(absolutePath));

			cmd.StartInfo.UseShellExecute = false;
			cmd.StartInfo.RedirectStandardError = true;
			cmd.StartInfo.RedirectStandardOutput = true;
			cmd.OutputDataReceived += p_OutputDataReceived;
			cmd.ErrorDataReceived += p_ErrorDataReceived;
			
			log.Debug ("Starting process: "+cmd.StartInfo.FileName+" '"+cmd.StartInfo.Arguments+"'");
			cmd.Start();
			cmd.BeginOutputReadLine();
			cmd.BeginErrorReadLine();
			cmd.WaitForExit();
		}

		public void SetAccessToPaths(IEnumerable<PathAccessInfo> pPathAccessInfos)
		{
			// Entries are handled one at a time. Each waits for its helper process, so the total
			// time grows with the number of entries.
			foreach(PathAccessInfo objPathAccess in pPathAccessInfos)
			{
				SetAccessToPath(objPathAccess);
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. e.Data is null when the stream ends, so one final entry
		/// with no text is logged.
		/// </summary>
		void p_ErrorDataReceived (object sender, DataReceivedEventArgs e)
		{
			log.Error ("ReadOnlyHelper ERR: "+e.Data);
		}
		
		void p_OutputDataReceived (object sender, DataReceivedEventArgs e)
		{
			log.Debug ("ReadOnlyHelper OUT: "+e.Data);
		}


		public void SetDeleteProtection(IPath path, bool on)
		{		
			string absolutePath = path.Absolute;
			absolutePath = PathHelper.EnsurePathDoesNotEndsWithDirectorySeparator (path.Absolute);

			if (on)
			{
				var cmd = new Process();
				
				cmd.StartInfo.FileName = ReadonlyHelper;
				cmd.StartInfo.Arguments = string.Format("start '{0}'", EscapeSingleQuoted(absolutePath));
				cmd.StartInfo.UseShellExecute = false;
				cmd.StartInfo.RedirectStandardError = true;
				cmd.StartInfo.RedirectStandardOutput = true;
				cmd.OutputDataReceived += p_OutputDataReceived;
				cmd.ErrorDataReceived += p_ErrorDataReceived;
				
				log.Debug ("Starting process: "+cmd.StartInfo.FileName+" '"+cmd.StartInfo.Arguments+"'");
				cmd.Start();
				cmd.BeginOutputReadLine();
				cmd.BeginErrorReadLine();
				cmd.WaitForExit();

				cmd = new Process();
				cmd.StartInfo.FileName = ReadonlyHelper;
				cmd.StartInfo.Arguments = string.Format("stop '{0}/*'", EscapeSingleQuoted(absolutePath));
				cmd.StartInfo.UseShellExecute = false;
				cmd.StartInfo.RedirectStandardError = true;
				cmd.StartInfo.RedirectStandardOutput = true;
				cmd.OutputDataReceived += p_OutputDataReceived;
				cmd.ErrorDataReceived += p_ErrorDataReceived;

				log.Debug ("Starting process: "+cmd.StartInfo.FileName+" '"+cmd.StartInfo.Arguments+"'");
				cmd.Start();
				cmd.BeginOutputReadLine();
				cmd.BeginErrorReadLine();
				cmd.WaitForExit();
			}
			else
			{
				// Disabling protection is a single stop on the path itself, the same call that
				// ResetAccessToPath makes.
				var cmd = new Process();
				
				cmd.StartInfo.FileName = ReadonlyHelper;
				cmd.StartInfo.Arguments = string.Format("stop '{0}'", EscapeSingleQuoted(absolutePath));
				cmd.StartInfo.UseShellExecute = false;
				cmd.StartInfo.RedirectStandardError = true;
				cmd.StartInfo.RedirectStandardOutput = true;
				cmd.OutputDataReceived += p_OutputDataReceived;
				cmd.ErrorDataReceived += p_ErrorDataReceived;
				log.Debug ("Starting process: "+cmd.StartInfo.FileName+" '"+cmd.StartInfo.Arguments+"'");
				cmd.Start();
				cmd.BeginOutputReadLine();
				cmd.BeginErrorReadLine();
				cmd.WaitForExit();
			}
		}

		public bool SetIcon(string iconLocation, string pathWhereTheIconIsSet)
		{
			// The file is opened before the try block, so a missing icon file throws to the caller
			// instead of returning false.
			using (FileStream stream = System.IO.File.Open (iconLocation, FileMode.Open)) {
				
				try {
					// Any failure to decode the image or apply the icon is caught below and logged
					// at debug level as a false result.
					NSImage iconNSImage = NSImage.FromStream (stream);
					
					// Returns AppKit's own success flag for setting the icon.
					return NSWorkspace.SharedWorkspace.SetIconforFile (iconNSImage, pathWhereTheIconIsSet, NSWorkspaceIconCreationOptions.ExcludeQuickDrawElementsIconCreationOption);
					
				} catch (System.Exception) {
					log.Debug("Setting the icon["+iconLocation+"] to ["+pathWhereTheIconIsSet+"] failed");
					return false;
				}
			}
		}

		/// <summary>
		/// The counterpart of ExitReadOnlyDrive, adding the same two process names.
		/// </summary>
		public void StartReadOnlyDrive ()
		{
			string[] dirs = { String.Empty, "_compiled" };
			foreach (string path in dirs)
			{
				var cmd = new Process();
				
				var parentProcessName = Process.GetCurrentProcess().ProcessName;
				
				cmd.StartInfo.FileName = ReadonlyHelper;
				// Uses the add verb with the same two names in the same order as the remove calls
				// in ExitReadOnlyDrive.
				cmd.StartInfo.Arguments = string.Format("add '{0}{1}'", parentProcessName, path);
				cmd.StartInfo.UseShellExecute = false;
				cmd.StartInfo.RedirectStandardError = true;
				cmd.StartInfo.RedirectStandardOutput = true;
				cmd.OutputDataReceived += p_OutputDataReceived;
				cmd.ErrorDataReceived += p_ErrorDataReceived;
				
				log.Debug ("Starting process: "+cmd.StartInfo.FileName+" '"+cmd.StartInfo.Arguments+"'");
				cmd.Start();
				cmd.BeginOutputReadLine();
				cmd.BeginErrorReadLine();
				cmd.WaitForExit();
			}
		}

		public void UnlockPath(IPath path)
		{
			// Identical to ResetAccessToPath, which sends stop for the path.
			ResetAccessToPath (path);
		}
	}
}
