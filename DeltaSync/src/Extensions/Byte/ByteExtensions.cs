/*
 * Renders a byte array as text, either decoded with the platform default encoding or as uppercase
 * hexadecimal pairs from BitConverter.
 */
using System;
using System.Linq;
using System.Text;

namespace DeltaSync.Extensions.Byte
{
    public static class ByteExtensions
    {

        public static String ToTextString(this byte[] bytes)
        {
            return Encoding.Default.GetString(bytes);
        }

        public static String ToBitString(this byte[] bytes)
        {
            // BitConverter yields pairs such as "0A-FF", so removing the dashes gives "0AFF".
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        public static String ToSeparatedBitString(this byte[] bytes)
        {
            // For {0x0A, 0xFF} the result is "0x0A,0xFF", and an empty array gives an empty
            // string.
            var strings = BitConverter.ToString(bytes)
                .Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => "0x" + s);
            return String.Join(",", strings);
        }

        public static String ToHexString(this byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

    }

}
