/*
 * Refuses reboot requests on macOS by always throwing NotSupportedException.
 */
using System;

namespace Utilities.MacOS
{
	internal class Reboot : Interfaces.IReboot
	{
		#region IReboot implementation

		public void DoReboot ()
		{
			throw new NotSupportedException ("Reboot is not supported on macOS.");
		}

		#endregion
	}
}
