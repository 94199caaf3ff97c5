/*
 * Upgrade step that changes nothing locally and, on the roaming database, sets two named Setting
 * rows to the same fixed value.
 */
using BelnoZo.Upgrade.Versions;
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades.Upgrade {
    class Upgrade_9_12_4_0:VersionUpgrade {
        public Upgrade_9_12_4_0 ( VersionInfo info ) : base( info ) { }

        /// <summary>
        /// Returns true without doing any work.
        /// </summary>
        protected override bool LocalUpgrade () { return true; }

        protected override bool RoamingUpgrade () {
            // The RunQueries result becomes this step's result.
            return RunQueries( new List<string>() {
                "UPDATE Setting SET Value='vIdBqqGSVwOvohJwILcopA==' WHERE Name='ForceLegacySync';",
                "UPDATE Setting SET Value='vIdBqqGSVwOvohJwILcopA==' WHERE Name='LegacySyncVerification';"
            }, DatabaseType.Roaming );
        }
    }
}
