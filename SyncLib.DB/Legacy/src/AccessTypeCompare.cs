namespace SyncLib.DB
{
    /// <summary>
    /// Helper static class to compare AccessTypes
    /// </summary>
    public static class AccessTypeCompare
    {
        /// <summary>
        /// These comparisons follow the numeric order of the AccessType members, so that
        /// declaration order defines which access ranks higher.
        /// </summary>
        public static bool IsHigher(AccessType first, AccessType second)
        {
            return first > second;
        }

        public static bool IsHigherOrEqual(AccessType first, AccessType second)
        {
            return first >= second;
        }

        public static bool IsLower(AccessType first, AccessType second)
        {
            return first < second;
        }

        public static bool IsLowerOrEqual(AccessType first, AccessType second)
        {
            return first <= second;
        }

        public static bool IsEqual(AccessType first, AccessType second)
        {
            return first == second;
        }
    }
}
