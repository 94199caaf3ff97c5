/*
 * Builds the list of upgrade steps for the roaming and local databases and gives every step the
 * same VersionInfo. Each step compares its own version, taken from its class name, with the stored
 * roaming and local versions. The list therefore only supplies the candidate steps and their
 * order, while VersionUpgrade.Run and Required decide whether a step changes anything.
 */
using System.Collections.Generic;

namespace BelnoZo.Upgrade.Upgrades {
    internal class UpgradeProvider {
        /// <summary>
        /// Holds the database paths and current versions that every step returned by Get reads; it
        /// is set once in the constructor and never replaced.
        /// </summary>
        private readonly VersionInfo VersionInfo;

        public UpgradeProvider(VersionInfo info) {
            this.VersionInfo = info;
        }

        /// <summary>
        /// Returns new instances on each call, in the order written below, all sharing one
        /// VersionInfo. A new step is added by writing a VersionUpgrade subclass whose name encodes
        /// its version and adding an instance here. Its position in this list is a separate value
        /// from the version GetVersion derives from its name.
        /// </summary>
        public List<VersionUpgrade> Get() {
            // Instances are created eagerly, so each constructor runs on every call to Get, even
            // for steps that turn out not to be required.
            return new List<VersionUpgrade>() {new Upgrade.Upgrade_5_6_2_26(this.VersionInfo),
                                               new Upgrade.Upgrade_5_6_2_30(this.VersionInfo),
                                               new Upgrade.Upgrade_5_6_6_0(this.VersionInfo),
                                               new Upgrade.Upgrade_6_0_0_0(this.VersionInfo),
                                               new Upgrade.Upgrade_6_0_2_0(this.VersionInfo),
                                               new Upgrade.Upgrade_6_0_4_0(this.VersionInfo),
                                               new Upgrade.Upgrade_6_0_6_0(this.VersionInfo),
                                               new Upgrade.Upgrade_6_0_8_0(this.VersionInfo),
                                               new Upgrade.Upgrade_6_0_8_10(this.VersionInfo),
                                               new Upgrade.Upgrade_6_0_8_4(this.VersionInfo),
                                               new Upgrade.Upgrade_6_0_10_0(this.VersionInfo),
                                               new Upgrade.Upgrade_7_0_2_0(this.VersionInfo),
                                               new Upgrade.Upgrade_7_0_4_0(this.VersionInfo),
                                               new Upgrade.Upgrade_7_4_12_0(this.VersionInfo),
                                               new Upgrade.Upgrade_7_6_8_0(this.VersionInfo),
                                               new Upgrade.Upgrade_7_8_2_0(this.VersionInfo),
                                               new Upgrade.Upgrade_7_8_4_0(this.VersionInfo),
                                               new Upgrade.Upgrade_7_8_6_0(this.VersionInfo),
                                               new Upgrade.Upgrade_7_6_10_0(this.VersionInfo),
                                               new Upgrade.Upgrade_8_0_5_0(this.VersionInfo),
                                               new Upgrade.Upgrade_8_0_8_0(this.VersionInfo),
                                               new Upgrade.Upgrade_8_2_2_0(this.VersionInfo),
                                               new Upgrade.Upgrade_8_2_4_0(this.VersionInfo),
                                               new Upgrade.Upgrade_8_2_8_0(this.VersionInfo),
                                               new Upgrade.Upgrade_8_6_4_0(this.VersionInfo),
                                               new Upgrade.Upgrade_9_0_0_0(this.VersionInfo),
                                               new Upgrade.Upgrade_9_4_0_0(this.VersionInfo),
                                               new Upgrade.Upgrade_9_12_6_0(this.VersionInfo),
                                               new Upgrade.Upgrade_10_0_10_0(this.VersionInfo),
                                               new Upgrade.Upgrade_10_2_8_0(this.VersionInfo),
                                               new Upgrade.Upgrade_16_0_4_0(this.VersionInfo)};


        }
    }

}
