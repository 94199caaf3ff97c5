/*
 * Returns the free bytes on the first ready drive whose root is a case-insensitive prefix of the
 * path, such as "D:\" for "d:\data", or -1 when no drive matches.
 */
using System;
using Utilities.Interfaces;
using System.IO;

namespace Utilities.Windows
{
    public class FileSystem: IFileSystem
    {
        public long getAvailableSpace(string pPath)
        {
            DriveInfo[] oAllDrives = DriveInfo.GetDrives();
            foreach (DriveInfo oInfo in oAllDrives)
            {
                if ( pPath.ToLower().StartsWith(oInfo.RootDirectory.ToString().ToLower()) && oInfo.IsReady)
                {                    
                    return oInfo.AvailableFreeSpace;
                }                
            }

            return -1;            
        }
    }
}
