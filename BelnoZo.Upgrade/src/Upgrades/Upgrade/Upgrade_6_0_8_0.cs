/*
 * Adds a PasswordExpiryDstamp column to the roaming Account table and rewrites the two default
 * virtual drive type settings.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Add password expiry column and update virtual drive type settings
    /// </summary>
    internal class Upgrade_6_0_8_0 : VersionUpgrade {
        public Upgrade_6_0_8_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // The three statements run in order on one connection without a transaction: if this
            // ALTER fails with an error RunQueries does not ignore, the two updates are skipped.
            queries.Add("ALTER TABLE Account ADD COLUMN PasswordExpiryDstamp TEXT;");
            queries.Add("UPDATE Setting SET Value='tmt5Fcsb0K5iX34GdE4afQ==' WHERE Name='DefaultWindowsVirtualDriveType';");
            queries.Add("UPDATE Setting SET Value='ACXMwQ96BytzNzj7UGws2A==' WHERE Name='DefaultMacVirtualDriveType';");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }

}
