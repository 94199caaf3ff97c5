namespace Utilities.Interfaces
{
	/// <summary>
	/// Represent a file system.
	/// </summary>
    public interface IFileSystem
    {
		/// <summary>
		/// Gets the available space on the specified path.
		/// </summary>
		/// <param name="sPath">The path.</param>
		/// <returns>The available space</returns>
		long getAvailableSpace(string sPath);
    }
}
