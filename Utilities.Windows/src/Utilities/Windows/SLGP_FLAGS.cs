/*
 * Combinable bit flags that choose the path form a shell link path query returns.
 */
namespace Utilities.Windows
{
    using System;

    [Flags]
    public enum SLGP_FLAGS
    {
        SLGP_RAWPATH = 4,
        SLGP_SHORTPATH = 1,
        SLGP_UNCPRIORITY = 2
    }
}
