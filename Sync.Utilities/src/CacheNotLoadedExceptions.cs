/*
 * Exception with no message of its own; its type alone identifies the error.
 */
using System;

namespace Sync.Utilities
{
	public class CacheNotLoadedExceptions : Exception
	{
		public CacheNotLoadedExceptions()
		{
		}
	}
}
