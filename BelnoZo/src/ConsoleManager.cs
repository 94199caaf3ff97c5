using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BelnoZo
{
    /// <summary>
    /// Written from its caller (Application.Startup, for a "debug" argument): shows a console for the program's
    /// Console output, which a Windows program (WinExe) started from Explorer has none of. Where the process has a
    /// console already (or runs outside Windows, on its terminal) there is nothing to show.
    /// </summary>
    static class ConsoleManager
    {
        [DllImport("kernel32.dll")]
        private static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        public static void Show()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || GetConsoleWindow() != IntPtr.Zero)
                return;
            AllocConsole();
            // Console.Out was bound before the console existed (the configuration writes to it): bind it anew.
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        }
    }
}
