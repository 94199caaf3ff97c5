namespace IO.Filesystem
{
    /// <summary>
    /// Changes to how a drive or folder looks to the user.
    /// </summary>
    public interface IFileSystemModification
    {
        /// <summary>
        /// Sets the icon by the provided location on the provided path.
        /// </summary>
        /// <param name="iconLocation">Location of the icon</param>
        /// <param name="pathWhereTheIconIsSet">Path where the icon will be set</param>
        /// <returns>True if successful</returns>
        bool SetIcon(string iconLocation, string pathWhereTheIconIsSet);
        /// <summary>
        /// Rename the disk
        /// </summary>
        /// <param name="oldLabel">old name</param>
        /// <param name="newLabel">new name</param>
        /// <returns>true if successful</returns>
        bool RenameDisk(string oldLabel, string newLabel);
    }
}
