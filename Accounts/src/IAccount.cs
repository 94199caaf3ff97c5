/*
 * Read-only view of an account: its identifier, email and server user name.
 */
using System;

namespace Accounts
{
	public interface IAccount
	{
		Guid ID { get; }
		string Email { get; }
		string ServerUserName { get; }
	}
}
