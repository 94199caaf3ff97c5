/*
 * Sets the ForceLegacySync and LegacySyncVerification settings in the roaming database to one
 * stored value, the same literal for both.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade
{
    /// <summary>
    /// Update the legacy sync settings.
    /// </summary>
    internal class Upgrade_10_2_8_0 : VersionUpgrade {
        public Upgrade_10_2_8_0(VersionInfo info) : base(info) { }

        protected override bool LocalUpgrade() {
            return true;
        }

        protected override bool RoamingUpgrade() {
            List<string> queries = new List<string>();
            // Each UPDATE matches by Name only; if no row has that name, nothing changes and no
            // error is raised, so the step still succeeds.
            queries.Add("UPDATE Setting SET Value='vIdBqqGSVwOvohJwILcopA==' WHERE Name='ForceLegacySync';");
            queries.Add("UPDATE Setting SET Value='vIdBqqGSVwOvohJwILcopA==' WHERE Name='LegacySyncVerification';");

            return this.RunQueries(queries, DatabaseType.Roaming);
        }

    }
}
