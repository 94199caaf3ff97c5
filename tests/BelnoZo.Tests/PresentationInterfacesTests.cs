/*
 * Checks how LocalizedStrings finds its texts. A UI culture with no translated resource set falls
 * back to the default set, and getString returns null for a key found in no set. The culture is
 * changed only on the current thread and restored in finally, so later tests on that thread keep
 * their culture.
 */
using System.Globalization;
using System.Threading;
using BelnoZo.Presentation.Interfaces.Properties;
using Xunit;

namespace BelnoZo.Tests
{
    public class PresentationInterfacesTests
    {
        [Fact]
        public void LocalizedStringIsReadFromTheShippedResourceWhenTheCultureHasNoTranslatedSet()
        {
            var before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // No Resources_fr-FR set is shipped: the probe fails and the default set answers.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
                Assert.Equal("Version {0}", LocalizedStrings.About_LblVersion);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }

        [Fact]
        public void GetStringFallsBackToTheDefaultSetAndGivesNullForAnUnknownKey()
        {
            Assert.Equal("InSync", LocalizedStrings.getString("InSync"));
            Assert.Null(LocalizedStrings.getString("NoSuchKey_NotInAnySet"));
        }
    }
}
