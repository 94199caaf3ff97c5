/*
 * Receives what IpcClient sends, through a form window whose title is the listener name, and also
 * forwards context events from a message-queue connector. activate must run first. It sets the
 * title that senders search for, creates the window handle and creates the connector. Window
 * messages then become activate, data and quit events. Status also depends on activate having run,
 * because it reads the connector.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    internal class IpcListener : Form, IIpcListener
    {
        private MSMQConnector _msmqListener;

        public event ipcActivateEventHandler ipcActivate;
        public event ipcQuitEventHandler ipcQuit;
        public event ipcDataEventHandler ipcData;
        public event EventHandler<ContextEventArguments> ipcContextEvent;
        public event EventHandler<LookupEventArgs> ipcLookup;

        /// <summary>
        /// Starts to listen to IPC messages.
        /// </summary>
        public void activate(string pName)
        {
            Text = pName;
            var handle = Handle; //Don't remove this line. If removed - this object will NOT listen to remote IPC messages as it has no handle. (It's done by the base class, not by the overridden handle)
            _msmqListener = new MSMQConnector(pName);
            _msmqListener.ipcContextEvent += _msmqListener_ipcContextEvent;
        }

        void _msmqListener_ipcContextEvent(object sender, ContextEventArguments e)
        {
            if (ipcContextEvent != null)
            {
                ipcContextEvent(this, e);
            }
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case (int)WndMsg.WM_ACTIVATE:
                {
                    // The base handler is not called here, so the form's own activation handling
                    // does not run for this message.
                    if (ipcActivate != null) ipcActivate();
                    break;
                }
                case (int)WndMsg.WM_COPYDATA:
                {
                    // wParam carries the sender's integer code, and the copy-data block carries
                    // the text.
                    if (ipcData != null) ipcData(new IpcData(m.WParam.ToInt32(), lparamToString(m)));
                    break;
                }
                case (int)WndMsg.WM_QUIT:
                // Neither message reaches the base handler, so these messages do not close the
                // form; subscribers decide what happens.
                case (int)WndMsg.WM_CLOSE:
                {
                    if (ipcQuit != null) ipcQuit();
                    break;
                }
                case (int)WndMsg.WM_DESTROY:
                {
                    if (ipcQuit != null) ipcQuit();
                    // Destroy is both reported and passed on, because the window goes away either
                    // way.
                    base.WndProc(ref m);
                    break;
                }
                default:
                {
                    base.WndProc(ref m);
                    break;
                }
            }
        }


        private string lparamToString(Message m)
        {
            try
            {
                var copyData = (CopyDataStruct)m.GetLParam(typeof(CopyDataStruct));
                // A zero byte count means the sender had no data, which gives null. A failure
                // while reading gives an empty string instead.
                if (copyData.cbData == IntPtr.Zero) return null;

                var bytes = new byte[copyData.cbData.ToInt64()];
                Marshal.Copy(copyData.lpData, bytes, 0, (int)copyData.cbData);

                // The bytes are decoded as UTF-16 to match the sender's StringToHGlobalUni copy.
                return System.Text.Encoding.Unicode.GetString(bytes);
            }
            catch
            {
                return "";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_msmqListener != null)
            {
                _msmqListener.ipcContextEvent -= _msmqListener_ipcContextEvent;
                _msmqListener.Dispose();
            }
            base.Dispose(disposing);
        }

        public bool Status()
        {
            return _msmqListener.IsActive;
        }

    }
}
