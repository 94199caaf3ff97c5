/*
 * Adds a regular-expression ignore rule for names starting with "Icon" to the roaming SystemIgnore
 * table.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Adds pattern to ignore pattern on Mac
    /// </summary>
    internal class Upgrade_7_8_4_0 : VersionUpgrade {
        public Upgrade_7_8_4_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // Both patterns require "Icon" followed by exactly one character that is not an ASCII
            // letter or digit, so "Icon!" matches but "Icon1" and "Icons" do not; the
            // UnisonPattern uses the "Regex " prefix instead of "Name ".
            queries.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17444','^Icon[^0-9a-zA-Z]$','Regex ^Icon[^0-9a-zA-Z]$','1');");
            
            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
