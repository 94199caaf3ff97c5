/*
 * Static facade for file queries that sends each call to the IFile supplied by Factory. Factory
 * can be set publicly to swap implementations; if it is null when first used, a DefaultFileFactory
 * is created and stored there.
 */
using System.IO;

namespace IO.File
{ 
    public static class File
    {
        public static IFileFactory Factory
        {
            get;
            set;
        }

        private static IFile file
        {
            get
            {
                if (Factory == null)
                {
                    Factory = new DefaultFileFactory();
                }
                return Factory.File;
            }
        }

        public static bool Exists(string path)
        {
            return file.Exists(path);
        }

        public static System.IO.FileAttributes GetAttributes(string path)
        {
            return file.GetAttributes(path);
        }
    }
}
