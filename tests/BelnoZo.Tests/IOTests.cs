/*
 * Checks the path helpers against fixed inputs: cutting a path down to its part under a root,
 * splitting off a name and a parent, finding and replacing unsafe characters, and picking the
 * paths with a bad character out of a list. Expected values are built with S, the runtime's own
 * separator, so the same asserts hold whichever separator the platform uses.
 */
using System;
using System.Collections.Generic;
using IO.Path;
using Xunit;
using SysPath = System.IO.Path;

namespace BelnoZo.Tests
{
    public class IOTests
    {
        static readonly char S = SysPath.DirectorySeparatorChar;

        [Fact]
        public void RelativePathIsCutFromRootAndNormalized()
        {
            // The root ends in a slash and the full path holds a doubled slash and a backslash,
            // yet the result has one separator S between A and 1.txt, so both separator kinds and
            // repeats are folded into S.
            Assert.Equal("A" + S + "1.txt", PathHelper.GetRelativePath("/root/", "/root//A\\1.txt"));
            Assert.Equal("1.txt", PathHelper.GetName("A/1.txt"));
            Assert.Equal("A", PathHelper.GetParent("A/1.txt/"));
        }

        [Fact]
        public void PathInASiblingFolderNamedLikeTheRootIsNotCutByTheRoot()
        {
            // "/root" is a string prefix of "/rootOld", but the result keeps "rootOld", so the
            // root is only cut off at a whole folder name.
            Assert.Equal("rootOld" + S + "a.txt", PathHelper.GetRelativePath("/root", "/rootOld/a.txt"));
        }

        [Fact]
        public void UnsafePathsAreFoundAndSanitized()
        {
            Assert.True(PathHelper.IsSafePath("A" + S + "b.txt"));
            Assert.False(PathHelper.IsSafePath("A" + S + "b?.txt"));
            // A folder name ending in a space counts as unsafe; the Sanitize assert below shows
            // that space turned into an underscore, as the asterisk is.
            Assert.False(PathHelper.IsSafePath("A " + S + "b"));
            Assert.Equal("A_" + S + "b_.txt", PathHelper.Sanitize("A " + S + "b*.txt"));
            // The result runs up to and including the first component holding a bad character (the
            // colon in "b:c"); the next assert shows a path with none throws ArgumentException.
            Assert.Equal("A" + S + "b:c", PathHelper.GetPathWithInvalidChar("A" + S + "b:c" + S + "d"));
            Assert.Throws<ArgumentException>(() => PathHelper.GetPathWithInvalidChar("A" + S + "b"));
        }

        [Fact]
        public void InvalidCharPathsUnderADriveAreOnlyThoseWithABadCharacter()
        {
            var good = IO.filesystem.windows.Path.WindowsPath.CreateFromRelativePath(@"C:\Work", "a.txt");
            var bad = IO.filesystem.windows.Path.WindowsPath.CreateFromRelativePath(@"C:\Work", "b?.txt");
            Assert.Equal(new IPath[] { bad }, PathHelper.GetInvalidCharPaths(new List<IPath> { good, bad }));
        }
    }
}
