using IO.Path;

namespace IO.Filesystem
{
    /// <summary>
    /// Space, size and location queries for the drive and its resource folder.
    /// </summary>
    public interface IFilesystemInfo
    {
        /// <summary>
        /// Gets the available disk space in byte.
        /// </summary>
        /// <param name="drivePath">path</param>
        /// <returns>available space in byte</returns>
        long GetAvailableSpace(string drivePath);
        /// <summary>
        /// Gets the available disk space percentage.
        /// </summary>
        /// <param name="drivePath">path</param>
        /// <returns>available space in percentage</returns>
        int GetAvailableSpacePercentage(string drivePath);
        /// <summary>
        /// Gets the root of the specified path.
        /// </summary>
        /// <param name="path">path</param>
        /// <returns>path to root</returns>
        string GetDriveRoot(IPath path);
        /// <summary>
        /// Gets the root of the specified path.
        /// </summary>
        /// <param name="path">path</param>
        /// <returns>path to root</returns>
        string GetDriveRoot(string path);
        /// <summary>
        /// Gets the size of the specified directory.
        /// </summary>
        /// <param name="path">path</param>
        /// <returns></returns>
        long GetDirectorySize(IPath path);
        /// <summary>
        /// Gets the filepath from the resource folder for the specified filename.
        /// Ex.: C:/USB_Stick/32_kopieren/.49_syc_object/Resources/testfile.txt
        /// </summary>
        /// <param name="fileName">name of the file in the resource folder</param>
        /// <returns>path</returns>
        string GetFilePathFromResources(string fileName);
        /// <summary>
        /// Gets the mount directory.
        /// Ex.: /media or C:/testfiles
        /// </summary>
        /// <returns>the mount directory path</returns>
        string GetMountDir();
        /// <summary>
        /// Gets the mount diecredory for the specified label.
        /// Ex.: /media/abc1 or C:/testfiles
        /// </summary>
        /// <param name="label">label of the drive whose path is to be returned</param>
        /// <returns>the mount directory path</returns>
        string GetMountDir(string label);
        /// <summary>
        /// Gets ResourceFolder path for the correct OS.
        /// Ex.: /media/abc12/.49_sync_object/Resources or C:/testfiles/49_sync_object/Resources
        /// </summary>
        /// <returns>the resource folder path</returns>
        string GetResourceFolder();
    }
}
