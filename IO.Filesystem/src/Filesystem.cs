/*
 * Holds one process-wide IFilesystem that Init sets or replaces; Instance stays null until Init
 * runs.
 */
using IO.Path;

namespace IO.Filesystem
{
    public static class Filesystem
    {
        public static IFilesystem Instance { get; private set; }

        public static void Init(IFilesystem filesystem)
        {
            Instance = filesystem;
        }
    }
}
