/*
 * Implements IDirectory by passing existence checks straight to System.IO.Directory.Exists.
 */
using System.IO;
using IO;
namespace IO.Directory
{
    public class DefaultDirectory : IDirectory
    {
        public bool Exists(string path)
        {
            return System.IO.Directory.Exists(path);
        }
    }
}
