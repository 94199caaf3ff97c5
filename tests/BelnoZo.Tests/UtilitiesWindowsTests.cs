/*
 * Drive.ValidFormat must accept only one letter of either case followed by ":\", rejecting a
 * missing backslash, a subfolder, a digit and an empty string.
 */
using Xunit;

namespace BelnoZo.Tests
{
    public class UtilitiesWindowsTests
    {
        [Theory]
        [InlineData(@"K:\", true)]
        [InlineData(@"k:\", true)]
        [InlineData("K:", false)]
        [InlineData(@"K:\Data", false)]
        [InlineData(@"1:\", false)]
        [InlineData("", false)]
        public void OnlyABareDriveLetterIsAMountPoint(string drive, bool valid)
        {
            Assert.Equal(valid, new Utilities.Windows.Drive().ValidFormat(drive));
        }
    }
}
