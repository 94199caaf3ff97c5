/*
 * Tests cover DeltaSync: a signature, delta and patch round trip on files, rejection of a delta
 * that is not one, RSyncConfiguration's rule for when delta transfer is used, and how keys map in
 * the RSyncConfigurations singleton.
 */
using System;
using System.IO;
using DeltaSync;
using DeltaSync.DornevioFile;
using Xunit;

namespace BelnoZo.Tests
{
    public class DeltaSyncTests
    {
        [Fact]
        public void DeltaOfNewFilePatchesOldFileIntoIt()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var old = new byte[20000];
            // A fixed seed gives the same bytes every run.
            new Random(7).NextBytes(old);
            // The new array is 20100 bytes. Bytes 9000–9099 stay zero because the array is freshly
            // allocated, and old[9000..] moves up by 100, so changed[15000] came from old[14900].
            var changed = new byte[old.Length + 100];
            Array.Copy(old, 0, changed, 0, 9000);           // same start, 100 new bytes, same rest
            Array.Copy(old, 9000, changed, 9100, old.Length - 9000);
            changed[15000] ^= 0xFF;                          // and one byte changed further on
            string oldPath = Path.Combine(dir, "old.bin"), newPath = Path.Combine(dir, "new.bin");
            File.WriteAllBytes(oldPath, old);
            File.WriteAllBytes(newPath, changed);

            var signature = DeltaSync.DeltaSync.ComputeSignatureFromPath(oldPath);
            var delta = DeltaSync.DeltaSync.ComputeDeltaFromPath(signature, newPath);
            var rebuilt = StreamConverter.ToBytes(DeltaSync.DeltaSync.GetChangesFromPath(oldPath, delta));

            Assert.Equal(changed, rebuilt);
            // For a 20100-byte file, a delta under 5000 bytes shows the unchanged blocks were
            // referenced rather than sent.
            Assert.True(delta.Size < 5000, "unchanged blocks are copied, not sent: " + delta.Size);
        }

        [Fact]
        public void PatchWithSomethingThatIsNoDeltaFails()
        {
            var signature = DeltaSync.DeltaSync.ComputeSignatureFromString("old text");
            // A delta object built from signature bytes is not a real delta, so patching must
            // throw.
            var notADelta = new BraberiaFileDelta(signature.Signature);

            Assert.Throws<Exception>(() => DeltaSync.DeltaSync.GetChangesFromString("old text", notADelta));
        }

        [Fact]
        public void RsyncOnlyForDocumentsWithinTheSizeChangeLimit()
        {
            // With a limit of 0.5, sizes 900 and 1000 stay within it and use rsync while 400 and
            // 1000 do not; a .jpg never does, and disabling rsync turns it off for all.
            var config = new RSyncConfiguration { MaxFileChangePercentage = 0.5 };

            Assert.True(config.RequiresRsync("/w/letter.docx", 900, 1000));
            Assert.False(config.RequiresRsync("/w/letter.docx", 400, 1000));
            Assert.False(config.RequiresRsync("/w/photo.jpg", 900, 1000));
            config.IsRsyncEnabled = false;
            Assert.False(config.RequiresRsync("/w/letter.docx", 900, 1000));
        }

        [Fact]
        public void ConfigSetUnderSyncConfigIsFoundUnderTheKeysCallersRead()
        {
            var config = RSyncConfiguration.GetDefault();
            // The singleton keeps this for the rest of the process, and the same instance must
            // come back under FULL_SYNC_SCENARIO and transitionChunkSize.
            RSyncConfigurations.Instance.AddConfig(RSyncConfigurationKeys.SyncConfig, config);

            Assert.Same(config, RSyncConfigurations.Instance.GetConfig(RSyncConfigurationKeys.FULL_SYNC_SCENARIO));
            Assert.Same(config, RSyncConfigurations.Instance.GetConfig(RSyncConfigurationKeys.transitionChunkSize));
        }
    }
}
