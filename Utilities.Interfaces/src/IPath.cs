namespace Utilities.Interfaces
{
    /// <summary>
    /// Interface class for differences in path behavior on Windows vs Linux.
    /// </summary>
    public interface IPath
    {

        /// <summary>
        /// Convert path written in dos format to full path.
        /// </summary>
        /// <param name="pShortName"></param>
        /// <returns></returns>
        string expandShortPathName(string pShortName);

    }
}
