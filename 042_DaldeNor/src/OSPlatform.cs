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
        Unknown
    }
}
