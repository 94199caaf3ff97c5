/*
 * Implements IFile by passing existence and attribute queries directly to System.IO.File;
 * GetAttributes returns System.IO.FileAttributes, not this library's own enum.
 */
using System.IO;
using IO;

namespace IO.File
{
    public class DefaultFile : IFile
    {
        public bool Exists(string path)
        {
            return System.IO.File.Exists(path);
        }

        public System.IO.FileAttributes GetAttributes(string path)
        {
            return System.IO.File.GetAttributes(path);
        }
    }
}
