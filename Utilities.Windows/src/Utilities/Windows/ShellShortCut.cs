using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    /// <summary>
    /// Writes Explorer shortcuts (.lnk) through the shell's ShellLink object; SLGP_FLAGS belongs to its GetPath.
    /// Written from its caller (068 WorkspaceTask: a shortcut to a workspace folder with the workspace icon).
    /// </summary>
    public class ShellShortCut : IShellShortCut
    {
        [ComImport, Guid("00021401-0000-0000-C000-000000000046")]
        private class ShellLink
        {
        }

        [ComImport, Guid("000214F9-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, IntPtr pfd, SLGP_FLAGS fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cch);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cch);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cch, out int piIcon);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);
            void Resolve(IntPtr hwnd, int fFlags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }

        /// <summary>Writes the shortcut file pShortCut pointing at pCurrentPath, showing the first icon of pIconFilename.</summary>
        public void CreateShortCut(string pShortCut, string pCurrentPath, string pIconFilename)
        {
            var link = (IShellLinkW)new ShellLink();
            try
            {
                link.SetPath(pCurrentPath);
                if (!string.IsNullOrEmpty(pIconFilename)) link.SetIconLocation(pIconFilename, 0);
                ((IPersistFile)link).Save(pShortCut, true);
            }
            finally
            {
                Marshal.ReleaseComObject(link);
            }
        }

        /// <summary>Each shortcut is written with its own shell object, released at once, so nothing is held.</summary>
        public void Dispose()
        {
        }
    }
}
