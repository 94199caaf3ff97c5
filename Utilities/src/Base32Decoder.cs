using System;

namespace Utilities
{
    /// <summary>
    /// Written from its caller (GoogleAuthenticator): decodes an RFC 4648 Base32 secret (A-Z, 2-7; case,
    /// spaces, dashes and '=' padding ignored) to bytes.
    /// </summary>
    public static class Base32Decoder
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static byte[] Decode(string pInput)
        {
            string input = pInput.Replace(" ", "").Replace("-", "").TrimEnd('=').ToUpperInvariant();
            byte[] result = new byte[input.Length * 5 / 8];
            int buffer = 0, bits = 0, index = 0;
            foreach (char c in input)
            {
                int value = Alphabet.IndexOf(c);
                if (value < 0)
                    throw new FormatException(string.Format("'{0}' is not a Base32 character.", c));
                buffer = (buffer << 5) | value;
                bits += 5;
                if (bits >= 8)
                {
                    bits -= 8;
                    result[index++] = (byte)(buffer >> bits);
                }
            }
            return result;
        }
    }
}
