/*
 * Extension helpers for views: parsing hex colour strings, disposing objects while skipping nulls,
 * and showing one of three validation indicators. The public colour overloads on NSView and
 * NSWindow both forward to the same private parser, whose result on macOS is the window background
 * colour regardless of the input.
 */
using AppKit;
using Foundation;
using System;
using System.Globalization;
using DaldeNor;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
    public static class ViewExtensions
    {
        private static NSColor GetColorFromHex(string strHexColor)
        {

            if (strHexColor.StartsWith("#"))
            {
                strHexColor = strHexColor.Remove(0, 1);
            }

            string alpha;
            string red;
            string green;
            string blue;
            // Six digits are read as RRGGBB with opaque alpha; any other length is read as
            // AARRGGBB, so fewer than eight digits make Substring throw
            // ArgumentOutOfRangeException.
            if (strHexColor.Length == 6)
            {
                alpha = "FF";
                red = strHexColor.Substring(0, 2);
                green = strHexColor.Substring(2, 2);
                blue = strHexColor.Substring(4, 2);
            }
            else
            {
                alpha = strHexColor.Substring(0, 2);
                red = strHexColor.Substring(2, 2);
                green = strHexColor.Substring(4, 2);
                blue = strHexColor.Substring(6, 2);
            }

            // Each pair is parsed as hex and scaled to 0..1, for example "#336699" gives 0x33=51 →
            // 0.2, 0x66=102 → 0.4, 0x99=153 → 0.6; non-hex digits make uint.Parse throw
            // FormatException.
            uint iAlpha = uint.Parse(alpha, NumberStyles.HexNumber);
            uint iRed = uint.Parse(red, NumberStyles.HexNumber);
            uint iGreen = uint.Parse(green, NumberStyles.HexNumber);
            uint iBlue = uint.Parse(blue, NumberStyles.HexNumber);

            float fltAlpha = iAlpha / 255f;
            float fltRed = iRed / 255f;
            float fltGreen = iGreen / 255f;
            float fltBlue = iBlue / 255f;
            // Parsing runs before this check, so malformed input throws on macOS too.
            if(CurrentEnvironment.CurrentOperatingSystem == DaldeNor.OperatingSystem.MacOs)
            {
                return NSColor.WindowBackground;
            }
            return NSColor.FromDeviceRgb(fltRed, fltGreen, fltBlue);
        }

        public static NSColor GetColorFromHex(this NSView a, string strHexColor)
        {
            return ViewExtensions.GetColorFromHex(strHexColor);
        }

        public static NSColor GetColorFromHex(this NSWindow a, string strHexColor)
        {
            return ViewExtensions.GetColorFromHex(strHexColor);
        }

        private static void SafeDispose(IDisposable element)
        {
            if (element != null)
                element.Dispose();
        }

        /// <summary>
        /// Disposes each argument in order, skipping null entries, so outlets that were never
        /// connected can be passed directly.
        /// </summary>
        public static void SafeDispose(this NSObject a, params IDisposable[] toDispose)
        {
            foreach (IDisposable i in toDispose)
                SafeDispose(i);
        }

        /// <summary>
        /// Shows the one indicator that stands for a validation status: the spinner while it is being
        /// checked, the valid or invalid image once it is known. Any other status (Neutral, Waiting, ...)
        /// hides all three. Outlets that are not loaded yet are skipped.
        /// </summary>
        public static void ShowValidationStatus(this NSProgressIndicator pBusy, NSImageView pValid, NSImageView pInvalid, GUIValidationStatus pValue)
        {
            if (pBusy == null || pValid == null || pInvalid == null)
                return;
            // Five statuses count as in progress; the spinner is shown and animated for them, and
            // hidden and stopped otherwise.
            bool blnBusy = pValue == GUIValidationStatus.Checking || pValue == GUIValidationStatus.PROCESSING || pValue == GUIValidationStatus.Loading || pValue == GUIValidationStatus.Validating || pValue == GUIValidationStatus.Busy;
            pBusy.Hidden = !blnBusy;
            if (blnBusy)
                pBusy.StartAnimation(pBusy);
            else
                pBusy.StopAnimation(pBusy);
            // Valid and invalid each accept three status values; a status in neither set hides
            // both images.
            pValid.Hidden = !(pValue == GUIValidationStatus.Valid || pValue == GUIValidationStatus.VALID || pValue == GUIValidationStatus.GOOD);
            pInvalid.Hidden = !(pValue == GUIValidationStatus.Invalid || pValue == GUIValidationStatus.INVALID || pValue == GUIValidationStatus.Error);
        }
    }
}
