/*
 * Subclass of the framework PasswordDeriveBytes that serves bytes from a buffer of 20-byte blocks
 * taken from the base GetBytes, so each call continues where the previous one stopped.
 */
using System;
using System.Security.Cryptography;

namespace Encryption
{
    internal class PasswordDeriveBytes : System.Security.Cryptography.PasswordDeriveBytes
    {
        private byte[] bytRandom;
        private int lRandomIdx;
        public PasswordDeriveBytes(string pPassword, byte[] pSalt) : base(pPassword, pSalt) { }
        public PasswordDeriveBytes(string pPassword, byte[] pSalt, string pHashName, int pIterations) : base(pPassword, pSalt, pHashName, pIterations) { }
        public PasswordDeriveBytes(string pPassword, byte[] pSalt, CspParameters pParams) : base(pPassword, pSalt, pParams) { }
        public PasswordDeriveBytes(string pPassword, byte[] pSalt, string pHashName, int pIterations, CspParameters pParams) : base(pPassword, pSalt, pHashName, pIterations, pParams) { }

        /// <summary>
        /// Copies from the current block and refills it with base.GetBytes(20) whenever it runs
        /// out. For example, GetBytes(32) then GetBytes(16) take 20 + 12 bytes and then 8 + 8, so
        /// RijndaelCrypter gets bytes 0-31 of the sequence as key and bytes 32-47 as IV.
        /// </summary>
        public override byte[] GetBytes(int pNumBytes)
        {
            if (bytRandom == null)
            {
                bytRandom = base.GetBytes(20);
                lRandomIdx = 0;
            }

            byte[] bytBytes = new byte[pNumBytes];
            int b = pNumBytes;
            while (b > 0)
            {
                int l = Math.Min(b, 20 - lRandomIdx);
                Buffer.BlockCopy(bytRandom, lRandomIdx, bytBytes, pNumBytes - b, l);
                b -= l;
                lRandomIdx += l;
                if (lRandomIdx >= 20)
                {
                    bytRandom = base.GetBytes(20);
                    lRandomIdx = 0;
                }
            }

            return bytBytes;
        }
    }
}
