/*
 * Answers questions about Windows drive letters: whether a string has the "X:\" root form, which
 * letters from D to Z no logical drive uses, whether a letter is in use, and whether a mount point
 * exists. Each call reads the live drive list, so no state is kept apart from the logger.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using Logging;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    public class Drive : IDrive
    {
        private string _strDriveLetter = "";
        private static readonly ILog log = LogManager.GetClassLogger(typeof(Drive));
        public event unmountEventHandler DriveUnmounted;

        public bool ValidFormat(string pDrive)
        {
            if (string.IsNullOrEmpty(pDrive)) return false;
            // Only a single letter followed by a colon and a backslash passes, so "c:\" is valid
            // but "C:" and "CD:\" are not.
            return Regex.IsMatch(pDrive.Substring(0, 1), "[A-Za-z]") && pDrive.Substring(1) == ":\\";
        }

        public string firstUnusedDrive()
        {
            try
            {
                // First throws when all of D to Z are taken, and that becomes an empty string.
                return getUnusedDrives().First();
            }
            catch (Exception)
            {
                return "";
            }
        }

        public List<string> getUnusedDrives()
        {
            string[] arrDrives = Environment.GetLogicalDrives();
            Array.Sort(arrDrives);

            // A letter is dropped when any drive string contains it, so with drives "C:\" and
            // "D:\" the first result is "E:\". A, B and C are never offered.
            return new List<string>("DEFGHIJKLMNOPQRSTUVWXYZ"
                .Where(c => !arrDrives.Any(drive => drive.ToUpper().Contains(c)))
                .Select(c => string.Format(@"{0}:\", c)));
        }

        public bool Exists(string pDriveLetter)
        {
            // Only the first character is compared, ignoring case, so "e", "E:" and "E:\" all
            // match drive E.
            if (pDriveLetter.Length > 1)
                pDriveLetter = pDriveLetter.Substring(0, 1);
            bool blnFound = false;
            foreach (string stringDriveLetter in Environment.GetLogicalDrives())
            {
                if (stringDriveLetter.Substring(0, 1).ToUpper().Equals(pDriveLetter.ToUpper()))
                {
                    blnFound = true;
                    break;
                }
            }
            return blnFound;
        }

        public override string ToString()
        {
            return _strDriveLetter + ":\\";
        }

        public bool IsMounted(string pDataLocation, string pMountPoint)
        {
            DriveInfo mountInfo = DriveInfo.GetDrives().FirstOrDefault(d => d.Name == pMountPoint);
            if (mountInfo == null)
            {
                log.Debug("No drive was found for Mountpoint " + pMountPoint);
                return false;
            }

            // A drive that exists but is not ready still counts as mounted; it is only logged.
            if (!mountInfo.IsReady) log.Debug("Drive " + pMountPoint + " is not ready");
            return true;
        }
    }
}
