/*
 * Supplies the IDs of accounts currently logged on and logged off.
 */
using System;
using System.Collections.Generic;

namespace AccessControl
{
	public interface IAccountIDProvider
	{
		IEnumerable<Guid> GetLoggedOnAccountIDs();
		IEnumerable<Guid> GetLoggedOffAccountIDs();
	}
}
