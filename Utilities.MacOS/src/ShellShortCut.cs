/*
 * Satisfies the shortcut and disposal interfaces with empty methods, so creating a shortcut on
 * macOS does nothing.
 */
using System;

namespace Utilities.MacOS
{
	public class ShellShortCut : Interfaces.IShellShortCut, IDisposable
	{
		#region IShellShortCut implementation

		public void CreateShortCut (string pShortCut, string pCurrentPath, string pIconFilename)
		{
		}

		#endregion

		#region IDisposable implementation

		public void Dispose ()
		{
		}

		#endregion
	}
}
