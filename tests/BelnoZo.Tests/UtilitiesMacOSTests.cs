/*
 * Tests the credential crypter and the macOS file watcher. The crypter must round-trip a non-ASCII
 * string and throw CryptographicException on input that is not base64. For the watcher, the
 * filesChanged handler sets a reset event only once a batch holds the path "docs/a.txt". The test
 * waits up to 15 seconds for that batch.
 */
using System;
using System.IO;
using System.Threading;
using Utilities.Interfaces;
using Xunit;

namespace BelnoZo.Tests
{
    /// <summary>Utilities.MacOS (054) where it runs here: the OS-credential crypter and the file watcher.</summary>
    public class UtilitiesMacOSTests
    {
        [Fact]
        public void MacCredentialsEncryptedForTheUserDecryptBack()
        {
            var crypter = new Utilities.ProtectedData.DataProtectionApiCrypter();

            string cipher = crypter.encrypt("pässwort");

            Assert.NotEqual("pässwort", cipher);
            Assert.Equal("pässwort", crypter.decrypt(cipher));
            Assert.Throws<System.Security.Cryptography.CryptographicException>(() => crypter.decrypt("not base64!"));
        }

        [Fact]
        public void TheWatcherReportsANewFileRelativeToTheWatchedFolderInOneBatch()
        {
            var root = Path.Combine(Path.GetTempPath(), "macwatch-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "docs"));
            try
            {
                using (var watcher = new Utilities.MacOS.FileSystemWatcher())
                using (var batch = new ManualResetEventSlim())
                {
                    IFilesystemEvent reported = null;
                    watcher.filesChanged += (s, e) => { reported = e.ChangedPaths.Find(c => c.RelativePath == "docs/a.txt"); if (reported != null) batch.Set(); };
                    // init rejects a folder that does not exist and accepts the real root even
                    // with a trailing slash; the relative path then uses "/" separators while
                    // FullPath is the full platform path.
                    Assert.False(watcher.init(Path.Combine(root, "missing"), 0));
                    Assert.True(watcher.init(root + "/", 0));

                    File.WriteAllText(Path.Combine(root, "docs", "a.txt"), "a");

                    Assert.True(batch.Wait(TimeSpan.FromSeconds(15)));
                    Assert.Equal("New", reported.EventTypeString);
                    Assert.Equal(Path.Combine(root, "docs", "a.txt"), reported.FullPath);
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
