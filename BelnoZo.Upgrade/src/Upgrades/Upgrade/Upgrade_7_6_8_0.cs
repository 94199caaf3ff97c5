/*
 * Rewrites the FSWatcherPattern of two SystemIgnore rows in the roaming database to an anchored
 * volume icon pattern.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Fix Mac volume icon ignore pattern
    /// </summary>
    internal class Upgrade_7_6_8_0 : VersionUpgrade {
        public Upgrade_7_6_8_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // In SQL the value is '^\.VolumeIcon\.icns$', whose ^ and $ make the whole name match,
            // so ".VolumeIcon.icns" matches but "x.VolumeIcon.icns" does not; an ID with no row is
            // left unmatched without error.
            queries.Add("UPDATE SystemIgnore SET FSWatcherPattern = '^\\.VolumeIcon\\.icns$' WHERE ID = '84f93e01-2f52-427a-bc90-17b91ea17442';");
            queries.Add("UPDATE SystemIgnore SET FSWatcherPattern = '^\\.VolumeIcon\\.icns$' WHERE ID = '84f93e01-2f52-427a-bc90-17b91ea17404';");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }
}
