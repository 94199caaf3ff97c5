/*
 * Carries the user ignore rules affected by an add, remove or update event.
 */
using System.Collections.Generic;

namespace Ignores {
	public class UserIgnoresEventArgs {

		public List<IUserIgnore> UserIgnores { get; private set; }

		public UserIgnoresEventArgs(List<IUserIgnore> pUserIgnores) {
			this.UserIgnores = pUserIgnores;
		}

	}
}
