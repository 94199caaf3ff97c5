/*
 * Adds six file-name patterns to the roaming SystemIgnore table, each row pairing an
 * FSWatcherPattern with a UnisonPattern under a fixed ID.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Add the mac only patterns to the ignore list: .TemporaryItems  .fseventsd System Volume Information
    /// </summary>
    internal class Upgrade_5_6_6_0 : VersionUpgrade {
        public Upgrade_5_6_6_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // The C# literal '\\.apdisk' reaches SQLite as '\.apdisk', an escaped dot, while the
            // UnisonPattern holds the plain name after "Name ". The IDs differ only in their last
            // digits, and later steps select single rows by such IDs.
            queries.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17435','\\.apdisk','Name .apdisk','1');");
            queries.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17436','\\.TemporaryItems','Name .TemporaryItems','1');");
            queries.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17437','\\.fseventsd','Name .fseventsd','1');");
            // Read as a regular expression, this pattern is anchored with ^ rather than starting
            // with an escaped dot, so it matches names that begin with "System Volume
            // Information".
            queries.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17438','^System Volume Information','Name System Volume Information','1');");
            // If a row with one of these IDs already exists and the insert fails with a UNIQUE or
            // "not unique" message, RunQueries ignores it and carries on with the next insert.
            queries.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17439','\\.DS_Store','Name .DS_Store','1');");
            queries.Add("INSERT INTO SystemIgnore (ID,FSWatcherPattern,UnisonPattern,CreationDstamp) VALUES ('84f93e01-2f52-427a-bc90-17b91ea17440','\\._.DS_Store','Name ._.DS_Store','1');");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
