/*
 * Static entry point for directory checks that sends each call to the IDirectory from Factory;
 * Factory can be set publicly to swap in another IDirectoryFactory, and falls back to a new
 * DefaultDirectoryFactory when it is null.
 */
using IO.Directory;

namespace IO.Directory
{
    public static class Directory
    {
        public static IDirectoryFactory Factory
        {
            get;
            set;
        }

        private static IDirectory Dir
        {
            get
            {
                if (Factory == null)
                {
                    Factory = new DefaultDirectoryFactory();
                }
                return Factory.Directory;
            }
        }

        public static bool Exists(string path)
        {
            return Dir.Exists(path);
        }
    }
}
