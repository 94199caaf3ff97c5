/*
 * Holds one rootless and one relative path factory in static properties, for code that cannot
 * receive them directly.
 */
namespace IO.Path
{
    public static class GlobalPathFactory
    {
        static IRootlessPathFactory RootlessPathFactory { get; set; }
        static IRelativePathFactory RelativePathFactory { get; set; }

        /// <summary>
        /// Call this first, because both getters return null until it has run.
        /// </summary>
        public static void SetFactories(IRootlessPathFactory pRootlessPathFactory, IRelativePathFactory pRelativePathFactory)
        {
            RootlessPathFactory = pRootlessPathFactory;
            RelativePathFactory = pRelativePathFactory;
        }
        public static IRootlessPathFactory GetRootless() { return RootlessPathFactory; }
        public static IRelativePathFactory GetRelative() { return RelativePathFactory; }
    }
}
