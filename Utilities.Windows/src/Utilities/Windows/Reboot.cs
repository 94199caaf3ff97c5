/*
 * Restarts the machine by asking the Windows controller library for a reboot.
 */
using Org.Mentalis.Utilities;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    internal class Reboot : IReboot
    {
        public void DoReboot()
        {
            // Reboot the machine
            WindowsController.ExitWindows(RestartOptions.Reboot, false);
        }
    }
}
