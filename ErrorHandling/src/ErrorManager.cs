/*
 * Reports errors through two optional static hooks: Mapper turns the map name into a numeric tag,
 * and ErrorReporter receives the result.
 */
using System;

namespace ErrorHandling
{
	public static class ErrorManager
	{
		public static IErrorCodeMapper Mapper { get; set; }
		public static IErrorReporter ErrorReporter { get; set; }


		public static void Report(string map, Enum code, string message, Exception ex = null)
		{
			// Stays -1 when no Mapper is set.
			var tag = -1;

			if (Mapper != null)
			{
				tag = Mapper.ToCode(map);
			}

			// Does nothing when no reporter is set.
			ErrorReporter?.Report(ErrorHandling.ErrorReporter.ToLogCode(tag), code + ": " + message, ex);
		}
	}
}
