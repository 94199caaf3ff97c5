/*
 * Tests IgnoreFilter, built from system patterns (first list) and user patterns (second list). In
 * the default mode a path matching either list is ignored, in System mode only the system patterns
 * count, and a bad system pattern leaves the user regex as it was.
 */
using System;
using System.Collections.Generic;
using Ignores;
using Xunit;

namespace BelnoZo.Tests
{
    public class IgnoresTests
    {
        [Fact]
        public void UserModeIgnoresUserAndSystemPatternsSystemModeOnlySystem()
        {
            var filter = new IgnoreFilter(new List<string> { @"\.tmp$" }, new List<string> { @"^build/" });
            // Matching ignores case: "a.TMP" matches the pattern for .tmp. The ignored paths come
            // back through the out list in input order.
            var kept = filter.Filter(new[] { "a.TMP", "build/x.cs", "src/x.cs" }, out List<string> ignored);
            Assert.Equal(new[] { "src/x.cs" }, kept);
            Assert.Equal(new[] { "a.TMP", "build/x.cs" }, ignored);
            // In System mode the user pattern for build is not applied, so build/x.cs is kept.
            Assert.False(filter.Filter("build/x.cs", FilterMode.System));
            Assert.True(filter.Filter("a.tmp", FilterMode.System));
        }

        [Fact]
        public void NoPatternsIgnoreNothing()
        {
            var filter = new IgnoreFilter(new List<string>(), new List<string>());
            Assert.False(filter.Filter("anything"));
        }

        [Fact]
        public void BadSystemPatternThrowsAndKeepsTheUserRegex()
        {
            var filter = new IgnoreFilter(new List<string>(), new List<string> { "a" });
            // "(" is no valid regex and throws ArgumentException, and IgnoreRegexString still
            // holds "a" from the constructor, not the "b" passed here.
            Assert.Throws<ArgumentException>(() => filter.SetIgnores(new List<string> { "(" }, new List<string> { "b" }));
            Assert.Equal("a", filter.IgnoreRegexString);
        }
    }
}
