/*
 * Chooses the settings class by platform: `WinSyncSettings` on Windows and `MacSyncSettings` on
 * Unix. Any other platform throws `NotImplementedException`.
 */
using System;
using DaldeNor;

namespace BelnoZo.Business.Syncing
{
    public class SyncSettingsFactory
    {
        public static ISyncSettings get()
        {
            if (CurrentEnvironment.Platform == OSPlatform.Windows)
            {
                return new WinSyncSettings();
            }
            else if (CurrentEnvironment.Platform == OSPlatform.Unix)
            {
                return new MacSyncSettings();
            }
            else
            {
                throw new NotImplementedException("SyncSettings are not yet implemented for your platform!");
            }
        }
    }
}
