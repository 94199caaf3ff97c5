/*
 * Contract for adding, removing and listing accounts, implemented by the Accounts store.
 */
using System.Collections.Generic;

namespace Accounts;

public interface IAccounts
{
    void Add(IAccount pAccount);

    void AddRange(IEnumerable<IAccount> pAccounts);

    void Remove(IAccount pAccount);

    void Remove(string pEmail);

    List<IAccount> GetAll();
}
