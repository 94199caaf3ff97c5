namespace DaldeNor
{
    /// <summary>
    /// Coarse platform family; Unknown covers Unix kernels other than Darwin and Linux.
    /// </summary>
    public enum OSPlatform
    {
        MacOS,
        Windows,
        Linux,
        Unknown,

        // Names later callers use for the same platforms.
        Mac = MacOS, MAC = MacOS, _Mac = MacOS, OSX = MacOS, MacOSX = MacOS, Apple = MacOS, Unix = MacOS, UNIX = MacOS,
        Win = Windows, WINDOWS = Windows, windows = Windows, _Windows = Windows,

        // Platform kinds Platform never returns on a client.
        DESKTOP = Unknown + 1, APPLIANCE
    }
}
