/*
 * Window message codes, plus a three-field, pointer-sized struct laid out like the native
 * copy-data block that WM_COPYDATA carries.
 */
using System;

namespace Utilities.Windows
{
    internal enum WndMsg
    {
        WM_ACTIVATE = 0x0006,
        WM_COPYDATA = 0x004A,
        WM_QUIT = 0x0012,
        WM_ENDSESSION = 0x0016,
        WM_QUERYENDSESSION = 0x0011,
        WM_CLOSE = 0x0010,
        WM_DESTROY = 0x0002
    }

    internal struct CopyDataStruct
    {
        public IntPtr dwData;
        public IntPtr cbData;
        public IntPtr lpData;
    }
}
