/*
 * Supplies the fixed system ignore rules: SystemIgnores implements ISystemIgnores by delegating to
 * a static provider that holds one list built when the class is first used. Each entry pairs a
 * regex for the file watcher with a Unison ignore line, and ClientIgnores reads them through
 * GetSystemIgnores and GetSystemIgnorePatterns. The list is shared by every SystemIgnores
 * instance, so none of them carries state of its own.
 */
using System.Collections.Generic;
using Ignores;

namespace Client.Ignores
{
    /// <summary>
    /// Stateless; every instance returns the same shared list, so any instance can be injected into
    /// ClientIgnores.
    /// </summary>
    public class SystemIgnores : ISystemIgnores
    {
        public IEnumerable<ISystemIgnore> GetAll()
        {
            return SystemIgnoresProvider.GetAll();
        }
    }

    public static class SystemIgnoresProvider
    {
        /// <summary>
        /// In each pair the first string is a .NET regex used as written (verbatim strings keep the
        /// backslashes), and the second is a Unison ignore line whose first word, Name or Regex,
        /// tells Unison how to read the rest. Callers receive the entries in this order.
        /// </summary>
        static readonly List<ISystemIgnore> systemIgnores = new List<ISystemIgnore>()
        {
            new SystemIgnore(@"Thumbs\.db", @"Name Thumbs.db"),
            new SystemIgnore(@"\.DS_Store", @"Name .DS_Store"),
            new SystemIgnore(@"\.tmp$", @"Name *.tmp"),
            new SystemIgnore(@"~\$", @"Name ~*"),
            new SystemIgnore(@"~\$", @"Name *~"),
            new SystemIgnore(@"\.unison\..*\.unison\.tmp", @"Name .unison.*.unison.tmp"),
            new SystemIgnore(@"RECYCLER", @"Name RECYCLER"),
            new SystemIgnore(@"Recycled", @"Name Recycled"),
            new SystemIgnore(@"\.nfs*", @"Name .nfs*"),
            new SystemIgnore(@"\.DAV", @"Name .DAV"),
            new SystemIgnore(@"^[A-F0-9]{6}00$", @"Regex ^[A-F0-9]{6}00$"),
            new SystemIgnore(@"\$VAULT$.AVG", @"Name $VAULT$.AVG"),
            new SystemIgnore(@"^sal\.xls\.exe$", @"Name sal.xls.exe"),
            new SystemIgnore(@"\.TMP$", @"Name *.TMP"),
            new SystemIgnore(@"^Cache", @"Name Cache*"),
            new SystemIgnore(@"^\\.Trash", @"Name .Trash*"),
            new SystemIgnore(@"^\.VolumeIcon\.icns$", @"Name .VolumeIcon.icns"),
            new SystemIgnore(@"^\\.HSicon$", @"Name .HSicon"),
            new SystemIgnore(@"^Temporary", @"Name Temporary*"),
            new SystemIgnore(@"^\\.Temporary$", @"Name .Temporary*"),
            new SystemIgnore(@"^TheFindByContextFolder$", @"Name TheFindByContextFolder"),
            new SystemIgnore(@"^TheVolumeSettingsFolder$", @"Name TheVolumesFolder"),
            new SystemIgnore(@"^\\.Metadata$", @"Name .Metadata"),
            new SystemIgnore(@"^\\.filler\\.idsff$", @"Name .filler.idsff"),
            new SystemIgnore(@"^\\.Spotlight$", @"Name .Spotlight"),
            new SystemIgnore(@"^\\.CFUserTextEncoding$", @"Name .CFUserTextEncoding"),
            new SystemIgnore(@"^\\.FCBIndex$", @"Name .FBCIndex"),
            new SystemIgnore(@"^\\.FCBLockFolder$", @"Name .FBCLockFolder"),
            new SystemIgnore(@"\.fuse_hidden", @"Name .fuse_hidden*"),
            new SystemIgnore(@"^\._", @"Name ._*"),
            new SystemIgnore(@"\.fseventsd", @"Name .fseventsd"),
            new SystemIgnore(@"\.Trashes", @"Name .Trashes"),
            new SystemIgnore(@"\.~lock\..*#", @"Name .~lock.*#"),
            new SystemIgnore(@"\.encfs6\.xml", @"Name .encfs6.xml"),
            new SystemIgnore(@"\.Spotlight-V100", @"Name .Spotlight-V100"),
            new SystemIgnore(@"\..*\.swp$", @"Name .*.swp"),
            new SystemIgnore(@"^\$AVG", @"Name $AVG"),
            new SystemIgnore(@"^Quarantined Items", @"Name Quarantined Items"),
            new SystemIgnore(@"\.part$", @"Name *.part"),
            new SystemIgnore(@"\.crdownload$", @"Name *.crdownload"),
            new SystemIgnore(@"\.download$", @"Name *.download"),
            new SystemIgnore(@"\.partial$", @"Name *.partial"),
            new SystemIgnore(@"\.encfs\.txt", @"Name .encfs.txt"),
            new SystemIgnore(@"\*\.key\.sb-*", @"Name *.key.sb-*"),
            new SystemIgnore(@"\.apdisk", @"Name .apdisk"),
            new SystemIgnore(@"\.TemporaryItems", @"Name .TemporaryItems"),
            new SystemIgnore(@"\.fseventsd", @"Name .fseventsd"),
            new SystemIgnore(@"^System Volume Information", @"Name System Volume Information"),
            new SystemIgnore(@"\.DS_Store", @"Name .DS_Store"),
            new SystemIgnore(@"\._.DS_Store", @"Name ._.DS_Store"),
            new SystemIgnore(@"\.DocumentRevisions-V100", @"Name .DocumentRevisions-V100"),
            new SystemIgnore(@"^Icon[^0-9a-zA-Z]$", @"Regex ^Icon[^0-9a-zA-Z]$"),
            new SystemIgnore(@"\.Sync", @"Name .Sync"),
            new SystemIgnore(@"\.~u$", @"Name *.~u")
        };

        static readonly object syncRoot = new object();

        /// <summary>
        /// Returns the list instance itself, not a copy; the lock covers only handing out the
        /// reference, and callers enumerate after it is released.
        /// </summary>
        public static IEnumerable<ISystemIgnore> GetAll()
        {
            lock (syncRoot)
            {
                return systemIgnores;
            }
        }
    }
}
