namespace Threading
{
    /// <summary>
    /// Handles logging for Threading.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Threading.Log.TAG = "Threading"
        /// </summary>
        public static readonly string TAG = "Threading";
    }
}
