/*
 * Turns a byte count into a localized display string for macOS code that needs an NSString.
 * Convert maps the sentinel counts -2 and -1 to the localized calculating and unknown texts. Any
 * other count goes to getFileSize, which picks the largest binary unit the count reaches. Any
 * exception while formatting yields the unknown text.
 */
using System;
using BelnoZo.Presentation.Interfaces.Properties;
using BelnoZo.Branding;
using Foundation;

namespace BelnoZo.Presentation.macOS
{
	public class ByteToHumanReadableFormatConverter
	{
		/// <summary>
		/// Unit thresholds are successive powers of 1024: 2^10, 2^20, 2^30 and 2^40 bytes.
		/// </summary>
		private const double _cdblKilobyte = 1024;
        private const double _cdblMegabyte = 1048576;
        private const double _cdblGigabyte =  1073741824;
        private const double _cdblTerabyte =  1099511627776;
    
		public static NSString Convert(long pBytes)
        {
            try{
                if(pBytes == -2)
                
                    return new NSString( LocalizedStrings.ByteToHumanReadableFormatConverter_Calculating);
            
                if (pBytes == -1)
                    return new NSString( LocalizedStrings.ByteToHumanReadableFormatConverter_Unknown);
                    
               
                return new NSString( getFileSize(pBytes));
            }
            catch(Exception){
                return new NSString (LocalizedStrings.ByteToHumanReadableFormatConverter_Unknown);
            };
        }
    
    
        /// <summary>
        /// Units are checked from largest to smallest, so the first match wins. The format '##.##'
        /// prints at most two decimals and drops trailing zeros, so 1536 becomes 1536 / 1024 = 1.5
        /// with the KB text, and exactly 1024 becomes 1. Zero and negative counts other than the
        /// sentinels keep the starting value of 0 with the bytes text.
        /// </summary>
        private static string getFileSize(double byteCount)
        {
            String size = String.Format("0 {0}",LocalizedStrings.ByteToHumanReadableFormatConverter_Bytes);
            if (byteCount >= _cdblTerabyte)
                size = String.Format("{0:##.##} {1}", byteCount / _cdblTerabyte, LocalizedStrings.ByteToHumanReadableFormatConverter_TB);
            else if (byteCount >= _cdblGigabyte)
                size = String.Format("{0:##.##} {1}", byteCount / _cdblGigabyte, LocalizedStrings.ByteToHumanReadableFormatConverter_GB);
            else if (byteCount >= _cdblMegabyte)
                size = String.Format("{0:##.##} {1}", byteCount / _cdblMegabyte, LocalizedStrings.ByteToHumanReadableFormatConverter_MB);
            else if (byteCount >= _cdblKilobyte)
                size = String.Format("{0:##.##} {1}", byteCount / _cdblKilobyte, LocalizedStrings.ByteToHumanReadableFormatConverter_KB);
            else if (byteCount > 0 && byteCount < _cdblKilobyte)
                size = String.Format("{0} {1}",byteCount.ToString(),LocalizedStrings.ByteToHumanReadableFormatConverter_Bytes);
    
            return size;
        }
	}
}
