namespace SyncLib.DB
{
    /// <summary>
    /// Helper static class to compare AccessTypes
    /// </summary>
    public static class AccessTypeCompare
    {
        /// <summary>
        /// These comparisons rank the access granted: None, then ReadOnly, then ReadWrite. The
        /// members' numbers (ReadWrite 1, ReadOnly 2) are not that order.
        /// </summary>
        public static bool IsHigher(AccessType first, AccessType second)
        {
            return Rank(first) > Rank(second);
        }

        public static bool IsHigherOrEqual(AccessType first, AccessType second)
        {
            return Rank(first) >= Rank(second);
        }

        public static bool IsLower(AccessType first, AccessType second)
        {
            return Rank(first) < Rank(second);
        }

        public static bool IsLowerOrEqual(AccessType first, AccessType second)
        {
            return Rank(first) <= Rank(second);
        }

        private static int Rank(AccessType access)
        {
            return access == AccessType.ReadWrite ? 2 : access == AccessType.ReadOnly ? 1 : 0;
        }

        public static bool IsEqual(AccessType first, AccessType second)
        {
            return first == second;
        }
    }
}
