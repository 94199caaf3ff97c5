namespace Utilities.Interfaces
{
    /// <summary>
    /// A false result means no install took place, not that it failed.
    /// </summary>
    public interface IInstaller
    {

        /// <summary>
        /// Return false if app already under .Net installerControl.
        /// </summary>
        /// <returns></returns>
        bool RunInstaller();
    }

}
