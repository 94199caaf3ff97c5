namespace DaldeNor
{
    /// <summary>
    /// Exact OS release; the Unknown values separate an unmatched Windows version, an unmatched
    /// Darwin release and an unknown Unix kernel.
    /// </summary>
    public enum OperatingSystem
    {
        Linux,

        /// <summary>
        /// Comments give the macOS release; the matching Darwin major is 4 higher than the minor,
        /// such as 8 for 10.4.
        /// </summary>
        MacOSTiger,       //10.4.x
        MacOSLeopard,     //10.5.x
        MacOSSnowLeopard, //10.6.x
        MacOSLion,        //10.7.x
        MacOSMountainLion,//10.8.x
        MacOSMavericks,   //10.9.x
        MacOSYosmite,     //10.10.x
        MacOSElCapitan,   //10.11.x
        MacOSSierra,      //10.12.x
        macOSHighSierra,  //10.13.x
        macOSMojave,      //10.14.x

        Unknown,
        UnknownMacOS,
        // Later callers' names for a macOS release newer than those listed above.
        Mac = UnknownMacOS, MacOs = UnknownMacOS, Darwin = UnknownMacOS, OSX = UnknownMacOS,
        UnknownUnix,

        Win311,
        Win95,
        Win98,

        WinME,
        WinNT351,
        WinNT4,
        Win2K,
        WinXP,
        Win2K3,
        WinVista,
        Win7,
        Win8,
        Win81,
        Win10
    }
}
