namespace SyncLib.Utilities
{
	/// <summary>
	/// Settings for how a cache hands out objects and saves changes to them.
	/// </summary>
	public struct BraberiaCacheDesc
	{
        /// <summary>
        /// After CachePolicy limit is reached and return object must be copied
        /// </summary>
		public bool ReturnCopies;
		public bool SaveChangedExplicit;
	}
}
