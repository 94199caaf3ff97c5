/*
 * Abstract IAccount base storing ID, email and server user name, which only subclasses can change
 * after construction.
 */
using System;

namespace Accounts
{
	public abstract class Account : IAccount
	{
		public Guid ID { get; protected set; }
		public string Email { get; protected set; }
		public string ServerUserName { get; protected set; }

		public Account(Guid id, string email, string serverUserName)
		{
			ID = id;
			Email = email;
			ServerUserName = serverUserName;
		}

		public override string ToString()
		{
			// A null email or user name prints as empty brackets.
			return "Account: [Email:" + Email + "], [ServerUserName:" + ServerUserName + "]";
		}
	}
}
