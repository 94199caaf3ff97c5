using Utilities.Interfaces;

namespace Utilities
{
    /// <summary>
    /// The FileSystem class redirects all static calls to the concrete IFileSystem implementation
    /// </summary>
    public class FileSystem : UtilitiesAbstractFactory<IFileSystem>
    {
        /// <summary>
        /// The result comes from whatever IFileSystem implementation the factory supplies.
        /// </summary>
        public static long getAvailableSpace(string pPath)
        {
            return ConcreteFactory.getAvailableSpace(pPath);
        }
    }
}
