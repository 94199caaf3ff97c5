using System;

namespace BelnoZo.Business
{
    /// <summary>Written from its caller (AclFactory): an ID that is not set is the empty Guid.</summary>
    public static class GuidExtensions
    {
        public static bool IsNullOrEmpty(this Guid pGuid) => pGuid == Guid.Empty;
    }
}
