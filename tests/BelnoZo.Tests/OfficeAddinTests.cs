/*
 * Checks three parts of the Outlook add-in that need no server. The first is how the dashboard
 * API's active-fileservers response reads its XML answer. The second is how
 * MailItemManager.ShouldReplace applies the stored replace option to an attachment's size. The
 * third is how AddinSettings saves the options to an XML file and loads them back. The settings
 * test first points the static AddinSettings.FilePath at a new temporary folder, so Load starts
 * from its defaults, and it deletes that folder afterwards.
 */
using System;
using System.IO;
using Dornevio.DashboardApi;
using Dornevio.OfficeAddin.Business;
using Dornevio.OfficeAddin.WPFPresentation;
using Xunit;

namespace BelnoZo.Tests
{
    /// <summary>The Outlook add-in's rules (073) and how its dashboard API (094) reads answers it can't use.</summary>
    public class OfficeAddinTests
    {
        [Fact]
        public void UnreadableOrFailedAnswersGiveAFailureAndNoFileservers()
        {
            // A Status element whose text is not a number gives the status -2 and no success; the
            // constructor does not throw.
            var garbage = new GetActiveFileserversDashboardApiResponse(Guid.NewGuid(), "<Response><Status>x</Status></Response>");
            Assert.Equal(-2, garbage.Status);
            Assert.False(garbage.Success);
            // A numeric status that is not a success is kept as given, 4004 here. The fileserver
            // list is still empty rather than null, so callers can enumerate it.
            var failed = new GetActiveFileserversDashboardApiResponse(Guid.NewGuid(), "<Response><Status>4004</Status><Message>Not logged on</Message></Response>");
            Assert.Equal(4004, failed.Status);
            Assert.False(failed.Success);
            Assert.Empty(failed.Fileservers);
        }

        [Fact]
        public void AttachmentsAreReplacedByTheStoredRule()
        {
            // Sizes are in bytes while MinFileSize is in megabytes, so the threshold is
            // MinFileSize times this factor.
            const long mb = 1024 * 1024;
            // Never and Always ignore the size: 100 MB is not replaced under Never, and a single
            // byte is replaced under Always.
            Assert.False(MailItemManager.ShouldReplace(new OptionsModel { Option = ReplaceOption.Never }, 100 * mb));
            Assert.True(MailItemManager.ShouldReplace(new OptionsModel { Option = ReplaceOption.Always }, 1));
            var forSize = new OptionsModel { Option = ReplaceOption.ForSize, MinFileSize = 5 };
            // ForSize replaces only sizes strictly above the threshold. Exactly 5 × 1,048,576 =
            // 5,242,880 bytes stays an attachment, and one byte more is replaced.
            Assert.False(MailItemManager.ShouldReplace(forSize, 5 * mb));
            Assert.True(MailItemManager.ShouldReplace(forSize, 5 * mb + 1));
        }

        [Fact]
        public void OptionsAreStoredWithoutThePassword()
        {
            string dir = Path.Combine(Path.GetTempPath(), "addin-" + Guid.NewGuid());
            // The folder does not exist yet, so the first Load finds no file and returns the
            // defaults, and Save must create the folder.
            AddinSettings.FilePath = Path.Combine(dir, "OfficeAddin.xml");
            try
            {
                Assert.Equal(ReplaceOption.AlwaysAsk, AddinSettings.Load().Option);
                var model = AddinSettings.Load();
                model.Option = ReplaceOption.ForSize;
                model.MinFileSize = 12;
                model.FileServerName = "ws1";
                model.DestinationFolderPath = @"Mail\Out";
                model.IsPasswordProtected = true;
                model.Password = "secret";
                AddinSettings.Save(model);

                var loaded = AddinSettings.Load();
                Assert.Equal(ReplaceOption.ForSize, loaded.Option);
                Assert.Equal(12, loaded.MinFileSize);
                Assert.Equal(@"Mail\Out", loaded.DestinationFolderPath);
                Assert.True(loaded.IsPasswordProtected);
                // The password comes back empty while IsPasswordProtected survives, so a loaded
                // model knows a password is needed but not its value.
                Assert.Equal("", loaded.Password);
                // The raw file is checked too, so the password's text appears nowhere in what was
                // written.
                Assert.DoesNotContain("secret", File.ReadAllText(AddinSettings.FilePath));
            }
            finally
            {
                // The recursive delete also removes the file that Save wrote.
                Directory.Delete(dir, true);
            }
        }
    }
}
