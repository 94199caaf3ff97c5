/*
 * Carries the paths of the roaming and local SQLite databases with their current schema versions,
 * and turns a DatabaseType into a connection string.
 */
using System;

namespace BelnoZo.Upgrade.Upgrades {
    internal class VersionInfo {
        public readonly Version RoamingVersion;
        public readonly Version LocalVersion;
        public readonly string RoamingDB;
        public readonly string LocalDB;

        /// <summary>
        /// Arguments come as the two paths first, then the two versions, each with roaming before
        /// local.
        /// </summary>
        public VersionInfo(string roamingdb, string localdb, Version roamingVersion, Version localVersion) {
            this.RoamingVersion = roamingVersion;
            this.LocalVersion = localVersion;
            this.RoamingDB = roamingdb;
            this.LocalDB = localdb;
        }

        /// <summary>
        /// For DatabaseType.Local with LocalDB "local.db" this returns "Data Source=local.db"; any
        /// other type selects RoamingDB.
        /// </summary>
        internal string GetConnectionString(DatabaseType databaseType) {
            return string.Format("Data Source={0}", databaseType == DatabaseType.Local ? this.LocalDB : this.RoamingDB);
        }
    }

}
