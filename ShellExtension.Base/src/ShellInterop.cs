/*
 * Holds the shell32 SHChangeNotify import; the private constructor prevents instances.
 */
namespace ShellExtension.Base
{
    using System;
    using System.Runtime.InteropServices;

    public sealed class ShellInterop
    {
        private ShellInterop() { }
        #region Members

        [DllImport("shell32.dll")]
        public static extern void SHChangeNotify(int eventID, uint flags, IntPtr item1, IntPtr item2);
        #endregion
    }
}
