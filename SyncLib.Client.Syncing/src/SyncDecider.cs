/*
 * Decides whether a workspace needs a full sync, based on two settings in its client replica
 * settings.
 */
using System;

using Sync.Replica;

using _s = SyncLib.DB.Models;

namespace SyncLib.Client.Syncing
{
    public class SyncDecider
    {
        public Tuple<bool, string> FullSyncRequired(string pWorkspaceName)
        {
            var replicaSettings = new ClientReplicaSettings(pWorkspaceName);

            // Boolean.Parse accepts only true or false, ignoring case. Any other stored value
            // throws FormatException instead of returning a decision.
            _s.Setting importedSetting = replicaSettings.GetByName("Imported");
            if (importedSetting is null || !Boolean.Parse(importedSetting.Value))
            {
                // check if full synced before
                importedSetting = (new ClientReplicaSettings(pWorkspaceName)).GetByName("LastFullSyncDstamp");
                // A missing timestamp, or DateTime.MinValue, means no full sync has happened yet.
                // An unparsable value throws FormatException.
                if (importedSetting is null || DateTime.Parse(importedSetting.Value) == DateTime.MinValue)
                {
                    return new Tuple<bool, string>(true, "This import has not fully synced yet");
                }
                else // Has been imported and fully synced before, but with old client code => Mark as imported
                {
                    // Storing Imported as true lets later calls return from the first check
                    // without reading the timestamp.
                    replicaSettings.SetByName("Imported", Boolean.TrueString);
                }
            }

            return new Tuple<bool, string>(false, "Has been imported before, no full sync required");
        }

    }
}
