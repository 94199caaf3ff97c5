/*
 * Contract for a disposable account collection that adds, removes and looks up accounts by ID,
 * email or server user name.
 */
using System;
using System.Collections.Generic;

namespace Accounts
{
	public interface IAccounts : IDisposable
	{
		void Add(IAccount pAccount);
		void AddRange(IEnumerable<IAccount> pAccounts);
		void Remove(IAccount pAccount);
		void Remove(string pEmail);
		List<IAccount> GetAll();
		IAccount GetAccountById(Guid id);
		IAccount GetAccountByEmail(string pEmail);
		IAccount GetAccountByServerServerName(string pServerUserName);
	}
}
