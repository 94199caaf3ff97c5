using System.Collections.Generic;

namespace DeltaSync
{
    /// <summary>
    /// Used as key for the configuriation dictionary; instead of using a string,
    /// we can use this to specify a known configuration.
    /// </summary>
    public enum RSyncConfigurationKeys
    {
        Discovery,
        DefaultConnection,
        Default,
        Synchronizer,
        // Set under SyncConfig (068) and read under the other two (007, 090): one entry, so one value.
        SyncConfig,
        FULL_SYNC_SCENARIO = SyncConfig,
        transitionChunkSize = SyncConfig,
    }

    /// <summary>
    /// A process-wide store of IRSyncConfiguration instances, each under a string key. Enum keys
    /// are turned into their names, so AddConfig(RSyncConfigurationKeys.Discovery) and
    /// AddConfig("Discovery") refer to the same entry.
    /// </summary>
    public class RSyncConfigurations
    {
        /// <summary>
        /// The singleton instance of RSyncConfigurations.
        /// </summary>
        public static RSyncConfigurations Instance
        {
            get
            {
                // The field is set eagerly when it is declared, so this lazy double-checked branch
                // only runs if the field somehow becomes null.
                if (_Instance == null)
                {
                    lock (_SyncRoot)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new RSyncConfigurations();
                        }
                    }
                }

                return _Instance;
            }
        }
        /// <summary>
        /// There is no lock around the dictionary, unlike the caches, so concurrent AddConfig and
        /// RemoveConfig calls from several threads are not coordinated.
        /// </summary>
        private static RSyncConfigurations _Instance = new RSyncConfigurations();

        /// <summary>
        /// Used to lock the singleton instance initialization process.
        /// </summary>
        private static readonly object _SyncRoot = new object();

        /// <summary>
        /// Configuration instances list.
        /// </summary>
        private readonly Dictionary<string, IRSyncConfiguration> _Configurations = new Dictionary<string, IRSyncConfiguration>();

        private RSyncConfigurations()
        {
        }

        /// <summary>
        /// Add a configuration to the configurations list. If the key already exists, it will be overwritten (but not erased first).
        /// </summary>
        /// <param name="key">The string key of the configuration.</param>
        /// <param name="config">The IRSyncConfiguration instance.</param>
        public void AddConfig(string key, IRSyncConfiguration config)
        {
            if (_Configurations.ContainsKey(key) == false)
            {
                // If the key is new it is added. If it already exists, the indexer below replaces
                // the value.
                _Configurations.Add(key, config);
                return;
            }

            _Configurations[key] = config;
        }

        /// <summary>
        /// Add a configuration to the configurations list. If the key already exists, it will be overwritten (but not erased first).
        /// </summary>
        /// <param name="key">The RSyncConfigurationsKey.</param>
        /// <param name="config">The IRSyncConfiguration instance.</param>
        public void AddConfig(RSyncConfigurationKeys key, IRSyncConfiguration config)
        {
            // The enum name becomes the key, so renaming an enum member changes which stored entry
            // it reaches.
            var stringKey = key.ToString();
            AddConfig(stringKey, config);
        }

        /// <summary>
        /// Gets an RSyncConfiguration, if the key exists.
        /// </summary>
        /// <param name="key">The string key of the configuration.</param>
        /// <returns>The IRSyncConfiguration instance, or null, if the key does not exist.</returns>
        public IRSyncConfiguration GetConfig(string key)
        {
            if (_Configurations.ContainsKey(key))
                return _Configurations[key];

            return null;
        }

        /// <summary>
        /// Gets an RSyncConfiguration, if the key exists.
        /// </summary>
        /// <param name="key">The RSyncConfigurationsKey.</param>
        /// <returns>The IRSyncConfiguration instance, or null, if the key does not exist.</returns>
        public IRSyncConfiguration GetConfig(RSyncConfigurationKeys key)
        {
            var stringKey = key.ToString();
            return GetConfig(stringKey);
        }

        /// <summary>
        /// Removes a stored configuration if the key exists.
        /// </summary>
        /// <param name="key">The string key of the configuration.</param>
        /// <param name="config">Out; The removed configuration, if it existed, or NULL.</param>
        /// <returns>TRUE if the configuration was removed, FALSE otherwise.</returns>
        public bool RemoveConfig(string key, out IRSyncConfiguration config)
        {
            if (_Configurations.ContainsKey(key))
            {
                config = _Configurations[key];
                // The value is read before it is removed, so the caller still gets back the
                // removed instance.
                _Configurations.Remove(key);

                return true;
            }

            config = null;

            return false;
        }

        /// <summary>
        /// Removes a stored configuration if the key exists.
        /// </summary>
        /// <param name="key">The RSyncConfigurationsKey.</param>
        /// <param name="config">Out; The removed configuration, if it existed, or NULL.</param>
        /// <returns>TRUE if the configuration was removed, FALSE otherwise.</returns>
        public bool RemoveConfig(RSyncConfigurationKeys key, out IRSyncConfiguration config)
        {
            var stringKey = key.ToString();
            return RemoveConfig(stringKey, out config);
        }
    }
}
