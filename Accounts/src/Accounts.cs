/*
 * Keeps accounts in memory, keyed by their ID in a concurrent dictionary, so adds, removals and
 * lookups can run from several threads. Lookups by email, server user name or ID scan every stored
 * account and return the first match or null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Accounts;

public class Accounts : IAccounts, IDisposable
{
    /// <summary>
    /// Keyed by each account's ID at the time it was added; protected so subclasses share the same
    /// store.
    /// </summary>
    protected readonly ConcurrentDictionary<Guid, IAccount> accounts = new();

    private bool disposed;

    /// <summary>
    /// Calls after the first return at once; no resources are released here.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (this.disposed)
        {
            return;
        }

        this.disposed = true;
    }

    /// <summary>
    /// TryAdd returns false on a duplicate ID, so the stored account stays and the new one is
    /// dropped without notice.
    /// </summary>
    public void Add(IAccount pAccount) => this.accounts.TryAdd(pAccount.ID, pAccount);

    public void AddRange(IEnumerable<IAccount> pAccounts)
    {
        foreach (var pAccount in pAccounts)
        {
            this.accounts.TryAdd(pAccount.ID, pAccount);
        }
    }

    public void Remove(IAccount pAccount) => this.accounts.TryRemove(pAccount.ID, out var _);

    public void Remove(string pEmail)
    {
        // Collects every matching ID first, so all accounts sharing the email are removed, not
        // only the first.
        var ids = accounts.Values.Where(a => a.Email == pEmail).Select(e => e.ID).ToList();

        foreach (var id in ids)
        {
            this.accounts.TryRemove(id, out var _);
        }
    }

    public List<IAccount> GetAll() => this.accounts.Values.ToList();

    /// <summary>
    /// If several accounts share the email, which one is returned depends on the dictionary's
    /// unspecified order.
    /// </summary>
    public IAccount? GetAccountByEmail(string pEmail) => this.accounts.Values.FirstOrDefault(a => a.Email == pEmail);

    public IAccount? GetAccountByServerServerName(string pServerUserName) => this.accounts.Values.FirstOrDefault(a => a.ServerUserName == pServerUserName);

    public IAccount? GetAccountById(Guid id) => this.accounts.Values.FirstOrDefault(a => a.ID == id);

    ~Accounts() => this.Dispose(false);

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
