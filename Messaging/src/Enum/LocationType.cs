using System;

namespace Messaging.Enum
{
    public enum LocationType
    {
        /// <summary>
        /// Values start at 1, so a default of 0 is no valid location.
        /// </summary>
        Desktop = 1,

        Browser = 2,

        Server = 3,

        // The name Client.Settings (046) gives the desktop client's location.
        Computer = Desktop,
    }
}
