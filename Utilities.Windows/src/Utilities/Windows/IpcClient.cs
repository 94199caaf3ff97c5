/*
 * Sends messages to another process's window, which it finds by exact window title. A message kind
 * is mapped to a window message. The payload text is copied into unmanaged UTF-16 memory inside a
 * copy-data structure, the send waits up to 50 ms, and then the memory is freed.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    internal class IpcClient : IIpcClient
    {
        private Dictionary<IpcMessages, WndMsg> dictIpcMsgToWndMsg = initIpcMsgToWndMsg();

        [DllImport("user32.dll")]
        static extern IntPtr SendMessageTimeout(IntPtr hWnd, WndMsg Msg, IntPtr wParam, ref CopyDataStruct lParam, uint fuFlags, uint uTimeout, out IntPtr lpdwResult);


        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        private static Dictionary<IpcMessages, WndMsg> initIpcMsgToWndMsg()
        {
            // Only these three kinds are mapped. Any other value makes the lookup in sendTo throw,
            // and sendTo's catch absorbs that silently.
            var returnValue = new Dictionary<IpcMessages, WndMsg>
            {
               {IpcMessages.WM_ACTIVATE, WndMsg.WM_ACTIVATE},
               {IpcMessages.QUIT, WndMsg.WM_QUIT},
               {IpcMessages.WM_COPYDATA, WndMsg.WM_COPYDATA},
            };
            return returnValue;
        }

        public bool find(string pListener)
        {
            return !FindWindow(null, pListener).Equals(IntPtr.Zero);
        }

        public void sendTo(string pListener, IpcMessages pIpcMessage, IpcData pIpcData)
        {
            IntPtr hWnd;

            try
            {
                hWnd = FindWindow(null, pListener);
                if (!hWnd.Equals(IntPtr.Zero))
                {
                    if (pIpcData == null) pIpcData = new IpcData(0, null);

                    var copyData = new CopyDataStruct();
                    copyData.lpData = Marshal.StringToHGlobalUni(pIpcData.Data);
                    // This is the length in bytes without the terminator: "abc" gives 3 × 2 = 6
                    // with the two-byte default char size on Windows, and no data gives 0.
                    copyData.cbData = (IntPtr)(pIpcData.Data == null ? 0 : pIpcData.Data.Length * Marshal.SystemDefaultCharSize);

                    IntPtr lpdwResult;
                    try
                    {
                        // The integer code travels in wParam. The return value and the result are
                        // ignored, so a send that fails or times out is not reported.
                        SendMessageTimeout(hWnd, dictIpcMsgToWndMsg[pIpcMessage], (IntPtr)pIpcData.Code, ref copyData, 2, 50, out lpdwResult);
                    }
                    finally
                    {
                        // The memory is freed as soon as the call returns, so the receiver must
                        // copy the text while it handles the message.
                        Marshal.FreeHGlobal(copyData.lpData);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
