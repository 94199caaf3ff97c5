/*
 * Opens a folder path for the user and reuses a shell window that already shows it. The location
 * URL of each open shell window is turned into a local path and compared with the request. A match
 * is brought to the front and restored; otherwise a new Explorer process is started on the path.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using SHDocVw;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    internal class FileManager : IFileManager
    {
        private const int SW_MAXIMIZE = 3;
        private const int SW_SHOW = 5;
        private const int SW_MINIMIZE = 6;
        private const int SW_RESTORE = 9;
        [DllImport("user32.dll")]
        internal static extern IntPtr SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public void open(string pPath)
        {
            // Null, empty or whitespace-only paths do nothing, and any later failure is swallowed,
            // so the caller never sees an error.
            if (pPath != null && !string.IsNullOrEmpty(pPath.Trim()))
            {
                try
                {
                    //check if the path is the InternetExplorer.LocationURL
                    var localPath = "";
                    foreach (InternetExplorer _InternetExplorer in new ShellWindows())
                    {
                        try
                        {
                            localPath = new Uri(_InternetExplorer.LocationURL).LocalPath;
                        }
                        catch (Exception)
                        {
                            //some handles do not provide a valid LocalPath, so this should just continue with the next window
                        }
                        // This is plain string equality, so "C:\Data" and "c:\data" count as
                        // different windows.
                        if (localPath == pPath)
                        {
                            SetForegroundWindow((IntPtr)_InternetExplorer.HWND);
                            ShowWindow((IntPtr)_InternetExplorer.HWND, SW_RESTORE);
                            return;
                        }
                    }

                    Process process = new Process();
                    process.StartInfo.FileName = "Explorer";
                    // Embedded quotes are removed and the whole path is wrapped in quotes, so a
                    // path with spaces reaches Explorer as one argument.
                    process.StartInfo.Arguments = string.Format("\"{0}\"", pPath.Replace("\"", string.Empty));
                    process.Start();
                    return;
                }
                catch (Exception)
                {
                }
            }
        }

    }
}
