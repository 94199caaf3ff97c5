/*
 * On Windows only, renames replica type SolFS to SolFSV5 in the local LocalReplica table; the
 * roaming database is left as is.
 */
using System.Collections.Generic;
using DaldeNor;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    /// <summary>
    /// Update local replica type
    /// </summary>
    internal class Upgrade_6_0_8_4 : VersionUpgrade {
        public Upgrade_6_0_8_4(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            if(DaldeNor.CurrentEnvironment.Platform == DaldeNor.OSPlatform.Windows) {
                List<string> queries = new List<string>(); ;
                // The match is exact, so rows already set to SolFSV5 are untouched and a second
                // run changes nothing. On other platforms LocalUpgrade returns true and the local
                // version is still stored.
                queries.Add("UPDATE LocalReplica SET Type='SolFSV5' WHERE Type='SolFS';");
                return this.RunQueries(queries, DatabaseType.Local);
            } else {
                return true;
            }
        }

        protected override bool RoamingUpgrade() {

            return true;
        }

    }

}
