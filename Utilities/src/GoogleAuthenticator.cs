using System;

namespace Utilities
{
    /// <summary>
    /// https://github.com/google/google-authenticator/blob/master/mobile/androidpam/jni/googleauthenticator.c
    /// 
    ///int check_time(const char* secret, size_t secretLen, int code, int window) {
    ///  return guess_time(secret, secretLen, &code , 1, window) == 0 ? GA_SUCCESS : GA_ERROR;
    ///}
    /// 
    ///int guess_time(const char* secret, size_t secretLen, int *otp, int otpLen,
    ///               int window) {
    ///  if (window < 0) {
    ///    return GA_ERROR;
    ///  }
    ///  struct timeval tv;
    ///  int r;
    ///  while ((r = get_vtime(&tv)) == EINTR)
    ///    ;
    ///  if (r != GA_SUCCESS)
    ///    return r;
    ///  // The seconds since epoch are calculated and divided by 30 as
    ///  // HOTP function increments at a step of 30 seconds
    ///  return gatime_test(secret, secretLen, tv.tv_sec/30, otp, otpLen, window);
    ///}
    /// 
    ///static int gatime_test(const char* secret, size_t secretLen, int64_t time,
    ///                       int *otpList, int otpLen, int window) {
    ///  int rv;
    ///  int i;
    ///  int otp;
    ///  // If window >= 0 then the first window iterations are all done
    ///  // on different steps.
    ///  // If it is < 0 then negative windows before the time are tried.
    ///  for (i = window >= 0 ? 0 : window; i <= (window >= 0 ? window : 0); ++i) {
    ///    // ... brute force forward and backward to handle out of sync clocks
    ///    if ((rv = gahotp_hotp(secret, secretLen, time + i, 6, &otp)) != GA_SUCCESS)
    ///      return rv;
    ///    int j;
    ///    for (j = 0; j < otpLen; ++j) {
    ///      if (otp == otpList[j]) {
    ///        return GA_SUCCESS;
    ///      }
    ///    }
    ///  }
    ///  return GA_ERROR;
    ///}
    ///
    /// </summary>
    public class GoogleAuthenticator
    {
        public static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static string GeneratePassword(string secret, long iterationNumber, int digits = 6)
        {
            // HOTP hashes the counter as an 8-byte big-endian value, so hosts that store longs low
            // byte first must reverse it.
            byte[] counter = BitConverter.GetBytes(iterationNumber);

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(counter);
            }

            System.Security.Cryptography.HMACSHA1 hmac = new System.Security.Cryptography.HMACSHA1(Base32Decoder.Decode(secret), true);

            byte[] hash = hmac.ComputeHash(counter);

            // The low nibble of the last hash byte picks an offset of 0 to 15. HMAC-SHA1 yields 20
            // bytes, so offset + 3 is at most 18 and stays in range.
            int offset = hash[hash.Length - 1] & 0x0f;

            // Convert the 4 bytes into an integer, ignoring the sign.
            int binary =
                ((hash[offset] & 0x7f) << 24)
                | (hash[offset + 1] << 16)
                | (hash[offset + 2] << 8)
                | (hash[offset + 3]);

            // With digits = 6 the modulus is 1,000,000. The masked value is at most 2^31 - 1, so
            // this keeps the last six decimal digits.
            int password = binary % (int)Math.Pow(10, digits);

            // A format of "000000" pads with leading zeros, so 42 becomes "000042". A shorter
            // result would never match a typed code.
            return password.ToString(new string('0', digits));
        }

        public static string GetPassword(string secret)
        {
            return GetPassword(secret, GetCurrentCounter());
        }

        public static string GetPassword(string secret, DateTime epoch, int timeStep)
        {
            long iterationNumber = GetCurrentCounter(DateTime.UtcNow, epoch, timeStep);
            return GetPassword(secret, iterationNumber, 6);

        }

        public static string GetPassword(string secret, DateTime now, DateTime epoch, int timeStep, int digits)
        {
            long iterationNumber = GetCurrentCounter(now, epoch, timeStep);

            return GetPassword(secret, iterationNumber, digits);
        }

        private static string GetPassword(string secret, long counter, int digits = 6)
        {
            // A null or whitespace secret yields null instead of a code.
            if (!string.IsNullOrWhiteSpace(secret))
                return GeneratePassword(secret, counter, digits);
            else
                return null;
        }

        private static long GetCurrentCounter()
        {
            return GetCurrentCounter(DateTime.UtcNow, UNIX_EPOCH, 30);
        }

        private static long GetCurrentCounter(DateTime now, DateTime epoch, int timeStep)
        {
            // The cast truncates the seconds before dividing. For example, 95.7 s since epoch with
            // a 30 s step gives 95 / 30 = 3.
            return (long)(now - epoch).TotalSeconds / timeStep;
        }

        public static bool IsValid(string secret, string password, int checkAdjacentIntervals = 4)
        {
            if (password == GetPassword(secret))
            {
                return true;
            }

            // Steps are tried outward, +i then -i. The default of 4 accepts codes up to four
            // steps, or 120 s at 30 s steps, either side of now.
            for (int i = 1; i <= checkAdjacentIntervals; i++)
            {
                if (password == GetPassword(secret, GetCurrentCounter() + i))
                {
                    return true;
                }
                if (password == GetPassword(secret, GetCurrentCounter() - i))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
