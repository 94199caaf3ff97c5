/*
 * Converts streams to byte arrays, byte lists and ASCII text; the signature and delta classes use
 * it to drain streams into arrays.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DeltaSync
{
    public static class StreamConverter
    {
        public static byte[] ToBytes(Stream stream)
        {
            byte[] bytes = new byte[0];

            using (var memoryStream = new MemoryStream())
            {
                byte[] buffer = new byte[2048];
                int read;
                // Copies 2048-byte chunks from the current position until Read returns 0. A
                // 5,000-byte stream takes three reads plus a final empty one.
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    memoryStream.Write(buffer, 0, read);

                bytes = memoryStream.ToArray();
            }

            return bytes;
        }

        public static IEnumerable<byte> ToByteList(Stream stream)
        {
            return ToBytes(stream).ToList();
        }

        public static string ToString(Stream stream)
        {
            byte[] bytes = new byte[stream.Length];

            // Rewinds to the start, so the stream must be seekable and its current position is
            // ignored; non-ASCII bytes decode as '?'.
            stream.Position = 0;
            stream.Read(bytes, 0, (int)stream.Length);

            return Encoding.ASCII.GetString(bytes);
        }
    }
}
