using System;
using System.Collections.Generic;

namespace Utilities.Interfaces
{


    /// <summary>
    /// An interface class for handling drives.
    /// </summary>
    public interface IDrive
    {

        /// <summary>
        /// Raised when the drive has been unmounted.
        /// </summary>
        event unmountEventHandler DriveUnmounted;


        /// <summary>
        /// Mounting point for WebDAv. Eg. "K:\\" on Windows, "~/hpccloud_1342" on Linux. 
        /// </summary>
        /// <param name="pDrive"></param>
        /// <returns></returns>
        bool ValidFormat(string pDrive);


        /// <summary>
        /// Returns the first unused drive moving backwards from last drive in alphabet. .
        /// </summary>
        /// <returns>Returns 0 when all drives are used.</returns>
        string firstUnusedDrive();


        /// <summary>
        /// Arrays of drive letters in descending order actually not in use.
        /// </summary>
        /// <returns></returns>
        List<String> getUnusedDrives();


        /// <summary>
        /// Checks if the supplied DriveLetter exists.
        /// </summary>
        /// <param name="pDriveLetter"></param>
        /// <returns></returns>
        bool Exists(string pDriveLetter);


        /// <summary>
        /// Returns a String of the type "L:/"
        /// </summary>
        /// <returns></returns>
        string ToString();


        /// <summary>
        /// Returns true if the spesified webdav mountpoint exists.
        /// </summary>
        /// <param name="pDataLocation">webdav location</param>
        /// <param name="pMountPoint"></param>
        /// <returns></returns>
        bool IsMounted(string pDataLocation, string pMountPoint);
    }
}
