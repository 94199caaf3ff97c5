// Stands in for Org.Mentalis.Utilities.WindowsController (Mentalis.org's shutdown helper; its source is not in the
// tree and no registry serves it): only ExitWindows, which Utilities.Windows.Reboot calls, written on the LUID structs,
// RestartOptions and PrivilegeException that are in this folder.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Org.Mentalis.Utilities
{
	public class WindowsController
	{
		private const int EWX_FORCE = 4;
		private const int TOKEN_ADJUST_PRIVILEGES = 0x20, TOKEN_QUERY = 0x8, SE_PRIVILEGE_ENABLED = 2, ERROR_NOT_ALL_ASSIGNED = 1300;

		[StructLayout(LayoutKind.Sequential, Pack=1)]
		private struct TOKEN_PRIVILEGES {
			public int PrivilegeCount;
			public LUID_AND_ATTRIBUTES Privileges;
		}

		[DllImport("user32.dll", SetLastError=true)] private static extern int ExitWindowsEx(int uFlags, int dwReserved);
		[DllImport("powrprof.dll", SetLastError=true)] private static extern int SetSuspendState(int hibernate, int forceCritical, int disableWakeEvent);
		[DllImport("advapi32.dll", SetLastError=true)] private static extern int OpenProcessToken(IntPtr processHandle, int desiredAccess, ref IntPtr tokenHandle);
		[DllImport("advapi32.dll", SetLastError=true, CharSet=CharSet.Unicode)] private static extern int LookupPrivilegeValue(string systemName, string name, ref LUID luid);
		[DllImport("advapi32.dll", SetLastError=true)] private static extern int AdjustTokenPrivileges(IntPtr tokenHandle, int disableAll, ref TOKEN_PRIVILEGES newState, int bufferLength, IntPtr previousState, IntPtr returnLength);
		[DllImport("kernel32.dll")] private static extern int CloseHandle(IntPtr handle);

		/// <summary>
		/// Logs off, shuts down, reboots or powers off (the last three after enabling the shutdown privilege), or
		/// suspends or hibernates. With force, running programs are closed without asking.
		/// </summary>
		/// <exception cref="PrivilegeException">The process may not shut the system down.</exception>
		public static void ExitWindows(RestartOptions how, bool force)
		{
			if (how == RestartOptions.Suspend || how == RestartOptions.Hibernate) {
				if (SetSuspendState(how == RestartOptions.Hibernate ? 1 : 0, force ? 1 : 0, 0) == 0)
					throw new Win32Exception(Marshal.GetLastWin32Error());
				return;
			}
			if (how != RestartOptions.LogOff)
				EnableToken("SeShutdownPrivilege");
			if (ExitWindowsEx((int)how | (force ? EWX_FORCE : 0), 0) == 0)
				throw new Win32Exception(Marshal.GetLastWin32Error());
		}

		private static void EnableToken(string privilege)
		{
			IntPtr token = IntPtr.Zero;
			if (OpenProcessToken(Process.GetCurrentProcess().Handle, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref token) == 0)
				throw new PrivilegeException("Unable to open the process token: " + new Win32Exception(Marshal.GetLastWin32Error()).Message);
			try {
				var luid = new LUID();
				if (LookupPrivilegeValue(null, privilege, ref luid) == 0)
					throw new PrivilegeException("Unknown privilege " + privilege);
				var privileges = new TOKEN_PRIVILEGES { PrivilegeCount = 1, Privileges = new LUID_AND_ATTRIBUTES { pLuid = luid, Attributes = SE_PRIVILEGE_ENABLED } };
				// AdjustTokenPrivileges succeeds even when the privilege is not held; the last error tells.
				if (AdjustTokenPrivileges(token, 0, ref privileges, 0, IntPtr.Zero, IntPtr.Zero) == 0 || Marshal.GetLastWin32Error() == ERROR_NOT_ALL_ASSIGNED)
					throw new PrivilegeException("The process does not hold the " + privilege + " privilege.");
			} finally {
				CloseHandle(token);
			}
		}
	}
}
