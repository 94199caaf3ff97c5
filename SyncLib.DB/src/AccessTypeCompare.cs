namespace SyncLib.DB
{
    /// <summary>
    /// Compare the AccessType
    /// </summary>
    public static class AccessTypeCompare
    {
        /// <summary>
        /// Is the first AccessType higher than second
        /// </summary>
        /// <param name="first">The firstAccessType</param>
        /// <param name="second">The second AccessType</param>
        /// <returns>true if Higher false if not higher</returns>
        public static bool IsHigher(AccessType first,AccessType second)
        {
            // Compares the underlying enum numbers, so the ranking depends only on the order in
            // which AccessType's members are numbered.
            return (int)first > (int)second;
        }

        /// <summary>
        /// Is the first AccessType higher than or equal the second
        /// </summary>
        /// <param name="first">The firstAccessType</param>
        /// <param name="second">The second AccessType</param>
        /// <returns>true if Higher true or false if not higher</returns>
        public static bool IsHigherOrEqual(AccessType first, AccessType second)
        {
            // Reordering or renumbering AccessType members changes the result of every comparison
            // here.
            return (int)first >= (int)second;
        }

        /// <summary>
        /// Is the first AccessType lower than second
        /// </summary>
        /// <param name="first">The firstAccessType</param>
        /// <param name="second">The second AccessType</param>
        /// <returns>true if lower false if not lower</returns>
        public static bool IsLower(AccessType first, AccessType second)
        {
            // Works on the enum values, not on the strings that Acl.AccessType stores, so callers
            // holding an Acl must parse its string first.
            return (int)first < (int)second;
        }

        /// <summary>
        /// Is the first AccessType lower than or equal the second
        /// </summary>
        /// <param name="first">The firstAccessType</param>
        /// <param name="second">The second AccessType</param>
        /// <returns>true if lower or equal, false if higher</returns>
        public static bool IsLowerOrEqual(AccessType first, AccessType second)
        {
            return (int)first <= (int)second;
        }

        /// <summary>
        /// Is the first AccessType equal to the second
        /// </summary>
        /// <param name="first">The firstAccessType</param>
        /// <param name="second">The second AccessType</param>
        /// <returns>true if equal or false if not equal</returns>
        public static bool IsEqual(AccessType first, AccessType second)
        {
            // Plain enum equality, which matches the numeric comparisons above only while no two
            // members share a number.
            return first == second;
        }
    }
}
