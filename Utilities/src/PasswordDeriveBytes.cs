/*
 * Takes bytes from the framework PasswordDeriveBytes 20 at a time and hands them out in sequence,
 * so each GetBytes call continues where the previous one stopped.
 */
using System;
using System.Security.Cryptography;

namespace Utilities
{
    public class PasswordDeriveBytes : System.Security.Cryptography.PasswordDeriveBytes
    {
        byte[] bytRandom = null;
        int lRandomIdx;

        public PasswordDeriveBytes(String pPassword, byte[] pSalt)
            : base(pPassword, pSalt)
        {
        }

        public PasswordDeriveBytes(String pPassword, byte[] pSalt, String pHashName, int pIterations)
            : base(pPassword, pSalt, pHashName, pIterations)
        {
        }

        public PasswordDeriveBytes(String pPassword, byte[] pSalt, CspParameters pParams)
            : base(pPassword, pSalt, pParams)
        {
        }

        public PasswordDeriveBytes(String pPassword, byte[] pSalt, String pHashName, int pIterations, CspParameters pParams)
            : base(pPassword, pSalt, pHashName, pIterations, pParams)
        {
        }

        public override byte[] GetBytes(Int32 pNumBytes)
        {
            if (bytRandom == null)
            {
                bytRandom = base.GetBytes(20);
                lRandomIdx = 0;
            }

            Byte[] bytReturn = new Byte[pNumBytes];
            Int32 lRetIdx = pNumBytes;

            while (lRetIdx > 0)
            {
                // Copies as much as the current block still holds. A first request for 32 copies
                // 20, refills, then copies 12; a following request for 16 copies the remaining 8,
                // refills and copies 8.
                Int32 lCopyLen = Math.Min(lRetIdx, 20 - lRandomIdx);

                Buffer.BlockCopy(bytRandom, lRandomIdx, bytReturn, pNumBytes - lRetIdx, lCopyLen);
                lRetIdx -= lCopyLen;
                lRandomIdx += lCopyLen;

                // The block is refilled as soon as it is used up, so after each call lRandomIdx
                // points at an unread byte; a request for 0 returns an empty array.
                if (lRandomIdx >= 20)
                {
                    bytRandom = base.GetBytes(20);
                    lRandomIdx = 0;
                }
            }

            return bytReturn;
        }

    }

}
