/*
 * Holds one fixed pair of patterns, a regex for the file watcher and a Unison ignore line, both
 * set once in the constructor.
 */
using Ignores;

namespace Client.Ignores
{
    public class SystemIgnore : ISystemIgnore
    {
        public string FSWatcherPattern { get; }

        public string UnisonPattern { get; }

        public SystemIgnore(string fsWatcherPattern, string unisonPattern)
        {
            FSWatcherPattern = fsWatcherPattern;
            UnisonPattern = unisonPattern;
        }
    }
}
