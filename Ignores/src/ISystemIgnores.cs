/*
 * Hands out the whole set of system ignore rules through GetAll.
 */
using System.Collections.Generic;

namespace Ignores {
	public interface ISystemIgnores {

		IEnumerable<ISystemIgnore> GetAll();

	}
}
