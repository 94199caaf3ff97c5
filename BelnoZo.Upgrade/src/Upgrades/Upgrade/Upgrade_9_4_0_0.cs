/*
 * Sets the roaming database's AllowImportAsWebDrive setting to a fixed encoded value with one
 * UPDATE run through the base class's RunQueries; the local database needs no change.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade
{
    class Upgrade_9_4_0_0 : VersionUpgrade
    {
        public Upgrade_9_4_0_0(VersionInfo info) : base(info)
        {
        }

        protected override bool LocalUpgrade()
        {
            return true;
        }

        protected override bool RoamingUpgrade()
        {
            List<string> queries = new List<string>();
            queries.Add("UPDATE Setting SET Value='zBtR9DgDU9iZ6vi45n4aAA==' WHERE Name='AllowImportAsWebDrive';");
            return RunQueries(queries, DatabaseType.Roaming);
        }
    }
}
