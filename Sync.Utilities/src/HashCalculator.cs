/*
 * Computes XxHash64 content hashes as 16-digit lowercase hexadecimal for a file, a byte array, a
 * stream, or the first part of a file. It also computes MD5 digests of ASCII strings as uppercase
 * hexadecimal. The whole-file variant opens the file and hands the stream to the stream variant;
 * if anything fails, it logs the error and returns an empty string. The partial variant reads
 * through a pooled buffer instead.
 */
using System;
using System.Buffers;
using System.IO;
using System.IO.Hashing;
using System.Text;
using Logging;

namespace Sync.Utilities
{
    public class HashCalculator
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(HashCalculator));

        public static string CalculateHashForFile(string pFullPath)
        {
            // Ensure long file path support
            bool processIsMacOS = (Environment.OSVersion.Platform == PlatformID.MacOSX);
            bool processIsLinux = (Environment.OSVersion.Platform == PlatformID.Unix);
            // On platforms other than macOS or Unix, paths longer than 260 characters get the
            // extended-length prefix so the file can still be opened.
            if (pFullPath.Length > 260 && processIsMacOS == false && processIsLinux == false)
            {
                pFullPath = "\\\\?\\" + pFullPath;
            }

            try
            {
                using (FileStream fs = new FileStream(pFullPath, FileMode.Open, FileAccess.Read))
                {
                    return CalculateHashForFileContent(fs);
                }
            }
            catch (Exception e)
            {
                log.Error("Failed to generate hash: " + e.Message);
            }
            return "";
        }

        public static string CalculateHashForByteData(byte[] pFileData)
        {
            XxHash64 hash = new XxHash64();

            hash.Append(pFileData);

            // The x16 format zero-pads to 16 digits, so a hash value of 255 becomes
            // 00000000000000ff.
            return hash.GetCurrentHashAsUInt64().ToString("x16");
        }

        public static string CalculateHashForFileContent(Stream pStream)
        {
            XxHash64 hash = new XxHash64();
            hash.Append(pStream);

            return hash.GetCurrentHashAsUInt64().ToString("x16");
        }
        
        public static string CalculateHashForPartialFileContent(string pFilePath, long pEndByte, int bufferSize = 65536)
        {
            using (FileStream fs = new FileStream(pFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize))
            {
                // Hashes min(pEndByte, file length) bytes from the start: with pEndByte 100000, a
                // 150000-byte file and a buffer of exactly 65536 bytes, it reads 65536 then 34464
                // bytes.
                long maxOffset = Math.Min(pEndByte, fs.Length);
                XxHash64 hash = new XxHash64();

                byte[] buffer = ArrayPool<byte>.Shared.Rent(bufferSize);
                try
                {
                    long remaining = maxOffset;
                    while (remaining > 0)
                    {
                        // The rented array may be longer than bufferSize, so its actual length
                        // caps each read. A short read just loops again, and a zero-byte read ends
                        // the loop early at end of file.
                        int toRead = (int)Math.Min(buffer.Length, remaining);
                        int read = fs.Read(buffer, 0, toRead);
                        if (read <= 0)
                            break;

                        // Use the Span-based Append overload
                        hash.Append(new ReadOnlySpan<byte>(buffer, 0, read));

                        remaining -= read;
                    }

                    ulong hashValue = hash.GetCurrentHashAsUInt64();
                    return hashValue.ToString("x16");
                }
                finally
                {
                    // Clearing the array before returning it keeps file bytes out of the shared
                    // pool.
                    ArrayPool<byte>.Shared.Return(buffer, clearArray: true);
                }
            }
        }
    }

    public class MD5
    {
        public static string Generate(string pString)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider x =
                                                                   new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] bs = Encoding.ASCII.GetBytes(pString.ToCharArray());
            return Bin2Hex(x.ComputeHash(bs));
        }

        private static string Bin2Hex(byte[] pBytes)
        {
            string s = "";
            // Each byte becomes two uppercase hex digits, so 0x0A gives 0A and a 16-byte digest
            // gives 32 characters.
            for (long i = pBytes.GetLowerBound(0); i <= pBytes.GetUpperBound(0); i++)
            {
                s += pBytes[i].ToString("X").PadLeft(2, '0');
            }

            return s;
        }
    }
}
