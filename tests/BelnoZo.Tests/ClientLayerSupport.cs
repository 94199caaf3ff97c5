using System;
using System.IO;
using IO.Path;
using Xunit;

namespace BelnoZo.Tests
{
    // The client layer opens roaming.db (ApplicationData) and local.db (LocalApplicationData) by
    // itself; under Mono these follow XDG_CONFIG_HOME / XDG_DATA_HOME, pointed here at a scratch folder.
    [CollectionDefinition("ClientDatabases")]
    public class ClientDatabasesCollection { }

    public static class ClientHome
    {
        private static readonly object sync = new object();
        private static string root;

        public static void Use()
        {
            lock (sync)
            {
                if (root != null) return;
                // As the program's start does: class loggers first.
                Logging.LogManager.ClassLoggerSetup(new Logging.NLog.NLogLogManagerClassLogInitializer());
                root = Path.Combine(Path.GetTempPath(), "client-home-" + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            }
        }
    }

    // Relative paths as the platform path libraries (not built here) give them: '/'-separated, Key = Path.
    public class TestRelativePathFactory : IRelativePathFactory
    {
        public IRelativePath Create(string relativePath) => new TestRelativePath(relativePath);
        public IPathFactory GetFactory(string pRoot) => throw new NotSupportedException();

        private class TestRelativePath : IRelativePath
        {
            public TestRelativePath(string path) => Path = (path ?? "").Replace('\\', '/').Trim('/');
            public string Key => Path;
            public string Path { get; }
            public string Name => Path.Substring(Path.LastIndexOf('/') + 1);
            public IRelativePath Parent => new TestRelativePath(Path.Contains("/") ? Path.Substring(0, Path.LastIndexOf('/')) : "");
            public bool IsSafePath => true;
        }
    }
}
