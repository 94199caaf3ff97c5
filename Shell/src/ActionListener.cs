/*
 * Turns the static IPC listener's activate and quit notifications into instance events, so
 * handlers on Activate or Quit receive this object as sender.
 */
using System;
using Utilities.Interfaces;

namespace Shell
{
    public class ActionListener
    {
        public event EventHandler Activate;
        public event EventHandler Quit;

        /// <summary>
        /// Each constructed instance adds its own handlers to the static IPC events.
        /// </summary>
        public ActionListener()
        {
            // Subscribe to ipc events
            Utilities.IpcListener.ipcActivate += GuiInterface_activated;
            Utilities.IpcListener.ipcQuit += IpcListener_ipcQuit;
        }

        private void GuiInterface_activated()
        {
            // Forward event
            this.Activate?.Invoke(this, new EventArgs());
        }

        private void IpcListener_ipcQuit()
        {
            // The null-conditional call skips raising when no handler is attached.
            this.Quit?.Invoke(this, new EventArgs());
        }
    }
}
