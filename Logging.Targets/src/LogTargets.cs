namespace Logging.Targets
{
    /// <summary>
    /// Holds fixed log tags and builds per-id log names; each per-id name is its tag, an underscore
    /// and the id, e.g. SyncLog("7") gives "SyncLog_7".
    /// </summary>
    public static class LogTargets
    {
        public static string SyncLogTag
        {
            get { return "SyncLog"; }
        }
        public static string IndexLogTag
        {
            get { return "IndexLog"; }
        }
        public static string ProblemLogTag
        {
            get { return "ProblemLog"; }
        }
        public static string FilesystemLogTag
        {
            get { return "FilesystenLog"; }
        }

        /// <summary>
        /// Each All tag wraps its base tag's text as ".*" + text + "*", a wildcard pattern form
        /// rather than a literal log name.
        /// </summary>
        public static string AllSyncLogTag
        {
            get { return ".*SyncLog*"; }
        }
        public static string AllIndexLogTag
        {
            get { return ".*IndexLog*"; }
        }
        public static string AllProblemLogTag
        {
            get { return ".*ProblemLog*"; }
        }
        public static string AllFilesystemLogTag
        {
            get { return ".*FilesystenLog*"; }
        }

        /// <summary>
        /// A null id interpolates as an empty string, giving "SyncLog_".
        /// </summary>
        public static string SyncLog(string id)
        {
            return $"{SyncLogTag}_{id}";
        }

        public static string IndexLog(string id)
        {
            return $"{IndexLogTag}_{id}";
        }

        public static string ProblemLog(string id)
        {
            return $"{ProblemLogTag}_{id}";
        }

        public static string FilesystemLog(string id)
        {
            return $"{FilesystemLogTag}_{id}";
        }

        /// <summary>
        /// Unlike the four tags above, ApplicationLog has no per-id builder and no All pattern.
        /// </summary>
        public static string ApplicationLog
        {
            get { return "ApplicationLog"; }
        }

        /// <summary>
        /// The only settable member here; it stays null until something assigns it.
        /// </summary>
        public static string MainLogFolder { get; set; }


    }
}
