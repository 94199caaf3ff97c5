using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Utilities
{
    /// <summary>
    /// Written from its caller (065 SolFS drive): NTFS compression of a file, which a container image must not have.
    /// Only Windows (NTFS) compresses files; elsewhere no file is compressed.
    /// </summary>
    public static class FileOperations
    {
        const uint FSCTL_SET_COMPRESSION = 0x9C040;

        public static bool isCompressed(string pPath) => (File.GetAttributes(pPath) & FileAttributes.Compressed) == FileAttributes.Compressed;

        /// <summary>Turns NTFS compression of the file off (COMPRESSION_FORMAT_NONE).</summary>
        public static void UnCompressFile(string pPath)
        {
            if (!isCompressed(pPath)) return;
            using (FileStream fs = File.Open(pPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                short format = 0;
                if (!DeviceIoControl(fs.SafeFileHandle, FSCTL_SET_COMPRESSION, ref format, sizeof(short), IntPtr.Zero, 0, out _, IntPtr.Zero))
                    throw new IOException("Failed to decompress " + pPath, Marshal.GetHRForLastWin32Error());
            }
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, ref short lpInBuffer, int nInBufferSize, IntPtr lpOutBuffer, int nOutBufferSize, out int lpBytesReturned, IntPtr lpOverlapped);
    }
}
