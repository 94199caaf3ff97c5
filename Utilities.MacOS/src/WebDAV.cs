/*
 * Mounts and unmounts WebDAV shares on macOS. connect makes sure the local mount directory exists,
 * creating the shared mount root with open permissions if a plain create fails. It then mounts
 * synchronously through the NetFS framework at that directory and throws on a nonzero status.
 * disconnect runs umount on the local path, optionally forced.
 */
using System;
using System.Runtime.InteropServices;
using ObjCRuntime;
using Foundation;
using CoreFoundation;
using Logging;
using System.Reflection;
using System.IO;
using Utilities;

namespace Utilities.MacOS
{
	internal class WebDAV : Interfaces.IWebDAV
	{
		/// <summary>
		/// The mount root is read once, when the type is first used, and CreateMountDir falls back
		/// to creating it when the target lies beneath it.
		/// </summary>
		private static string _strVolumePath = global::IO.Filesystem.Filesystem.Instance.GetMountDir ();

		#region IWebDAV implementation

		public void connect (string pRemotePath, string pLocalPath, bool pForce, string pUsername, string pPassword)
		{
			if (!CreateMountDir (pLocalPath)) {
				throw new Exception ("WebDAV mount failed: couldn't create the mountpoint directory: " + pLocalPath);
			}
			NSArray mountExistingShare;
			int error = MountUrl (pRemotePath, pLocalPath, pUsername, pPassword, out mountExistingShare);
			if (error != 0) {
				throw new Exception ("WebDAV mount failed with error code " + error.ToString () + "\nError code information can be found here: /usr/include/sys/errno.h");
			}
		}

		/// <summary>
		/// Converts the arguments to CoreFoundation and Foundation objects and passes their
		/// handles. MountAtMountDir set to true asks NetFS to mount at MountPath itself rather than
		/// below it, and the open options are left empty.
		/// </summary>
		private static int MountUrl (string Url, string MountPath, string UserName, string Password, out NSArray mtPoints)
		{
			CFUrl aurl = CFUrl.FromUrlString (Url, null);
			CFUrl amountPath = CFUrl.FromFile (MountPath);
			NSString auser = (NSString)UserName;
			NSString apassword = (NSString)Password;

			NSMutableDictionary OpenOptions = new NSMutableDictionary ();

			object[] l_options = new object[]{ "MountAtMountDir" };

			NSMutableDictionary MountOptions = NSMutableDictionary.FromObjectsAndKeys (new object[]{ true }, l_options);
				
			IntPtr amounts = IntPtr.Zero;

			int status = NetFSMountURLSync (aurl.Handle, amountPath.Handle, auser.Handle, apassword.Handle, 
				             OpenOptions.Handle, MountOptions.Handle, out amounts);

			// The mount-point array returned by NetFS is wrapped as an NSArray for the caller.
			mtPoints = Runtime.GetNSObject<NSArray> (amounts);

			return status;
		}

		/// <summary>
		/// Returns false only when the final attempt to create pPath fails. Errors while preparing
		/// the mount root are ignored, and the retry still runs.
		/// </summary>
		private static bool CreateMountDir(string pPath)
		{
			try{
				if (!Directory.Exists (pPath)) {
					Directory.CreateDirectory (pPath);
				}
			} catch (Exception) {
				//try to create /Volumes (workaround for apfs because SIP is enable on last Sierra versions)
				try{
					if (pPath.StartsWith(_strVolumePath)) {
						try{
							if (!Directory.Exists (_strVolumePath)) {
								Directory.CreateDirectory (_strVolumePath);
							}
							SetMountDirPermissions ();
						} catch (Exception) {
						}
					}

					if (!Directory.Exists (pPath)) {
						Directory.CreateDirectory (pPath);
					}
				} catch (Exception) {
					return false;
				}
			}
			return true;
		}

		private static bool SetMountDirPermissions()
		{
			try {
				// chmod -N removes any ACL from the mount root, and 777 then opens it to all
				// users. Each call waits for chmod to exit, and any failure returns false.
				System.Diagnostics.Process.Start (new System.Diagnostics.ProcessStartInfo ("chmod", string.Format("-N {0}", quoteArgument (_strVolumePath))){
					UseShellExecute = false
				}).WaitForExit ();
			
				System.Diagnostics.Process.Start (new System.Diagnostics.ProcessStartInfo ("chmod", string.Format("777 {0}", quoteArgument (_strVolumePath))){
					UseShellExecute = false
				}).WaitForExit ();

				return true;
			} catch (Exception) {
				return false;
			}
		}

		private static string quoteArgument (string pValue)
		{
			// Wraps the value in single quotes and rewrites each embedded quote as '\''. For
			// example, it's becomes 'it'\''s', and null becomes ''.
			return "'" + (pValue ?? string.Empty).Replace ("'", "'\\''") + "'";
		}

		/// <summary>
		/// Mounts the share found at <paramref name="url"/> into a new or existing directory indicated by <paramref name="mountpath"/>.
		/// Only paths residing within the "/Volumes" directory are accessible via
		/// the Mac OS File Manager and other programs.
		/// </summary>
		/// <returns>0 if the url was mounted, otherwise an error code.</returns>
		[DllImport ("/System/Library/Frameworks/NetFS.framework/NetFS")]
		static extern int NetFSMountURLSync (IntPtr url, IntPtr mountpath, IntPtr user, IntPtr passwd, IntPtr open_options, IntPtr mount_options, out IntPtr mountpoints);


		public void disconnect (string pRemotePath, string pLocalPath, bool pForce)
		{
			if (Directory.Exists (pLocalPath)) {

				string strCommand = quoteArgument (pLocalPath);
				// With pForce the -f option is placed before the quoted path, and nothing runs
				// when the directory no longer exists.
				if (pForce) {
					strCommand = "-f " + quoteArgument (pLocalPath);
				}
				startProcess ("umount", strCommand);
			}
		}

		private static void startProcess(string pFileName, string pArgs)
		{
			// Changes the whole process's current directory to the entry assembly's folder before
			// starting the tool, and the call then blocks until the tool exits.
			string strworkpath = System.IO.Path.GetDirectoryName (Assembly.GetEntryAssembly ().Location);
			if (!string.IsNullOrEmpty (strworkpath)) {
				Directory.SetCurrentDirectory (strworkpath);
			}

			using (System.Diagnostics.Process p = new System.Diagnostics.Process ()) {
				p.StartInfo.FileName = pFileName;
				p.StartInfo.RedirectStandardInput = true;
				p.StartInfo.UseShellExecute = false;
				p.StartInfo.Arguments = pArgs;
				p.Exited += new EventHandler((sender, e) =>
				{
				});
				p.EnableRaisingEvents = true;
				p.Start ();
				p.WaitForExit ();
			}
		}

		public string getInfo ()
		{
			return "WebDAV for macOS, using NetFS Framework.";
		}

		#endregion
	}
}
