using System.Collections.Generic;
using System.Collections.Concurrent;
using DaldeNor;

namespace Vault
{
  /// <inheritdoc cref="IVaults{T}" />
  public abstract class Vaults<T> : CriticalCancelation, IVaults<T> where T : IVault
  {
    #region Construct
    /// <summary>
    /// The runtime vaults collection instance.
    /// </summary>
    protected ConcurrentDictionary<string, T> vaults = new ConcurrentDictionary<string, T>();

    /// <summary>
    /// Instantiate a new <see cref="Vaults{T}"/>.
    /// </summary>
    protected Vaults() { }

    /// <inheritdoc />
    ~Vaults() => Dispose(false);
    #endregion
    #region Project Cancel
    /// <inheritdoc cref="CriticalCancelation.DoCancel(ConfirmCancel, CancellationInfo)" />
    protected abstract override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info);
    #endregion
    #region Tenant Handling

    /// <inheritdoc />
    public virtual bool Add(T vault)
    {
      // The store is keyed by WorkspaceName, so a second vault with a name already present is not
      // added and the first one stays registered.
      if (vaults.TryAdd(vault.WorkspaceName, vault)) return true;
      if (!vaults.TryAdd(vault.WorkspaceName, vault)) return false;
      return true;
    }

    /// <inheritdoc />
    public virtual bool AddRange(IEnumerable<T> vaults)
    {
      bool working = true;
      // The &= operator does not short-circuit, so every item is still added after a failure and
      // the result is true only if all of them succeeded; an empty sequence gives true.
      foreach (var v in vaults) { working &= Add(v); }
      return working;
    }

    /// <inheritdoc />
    public virtual bool Remove(T vault)
    {
      // can't remove vault if there aren't any to remove
      if (vaults.TryRemove(vault.WorkspaceName, out T value)) { value.Dispose(); return true; }
      // This point is reached when no vault has that name. On a match, the instance stored under
      // the name is the one disposed, which need not be the argument itself.
      return false;
    }

    /// <inheritdoc />
    public virtual bool RemoveRange(IEnumerable<T> vaults)
    {
      bool working = true;
      // Every item is still tried after a miss, and each one removed is disposed.
      foreach (var v in vaults) { working &= Remove(v); }
      return working;
    }

    /// <inheritdoc />
    public virtual bool Remove(string vaultName)
    {
      // can't remove vault if there aren't any to remove
      if (vaults.TryRemove(vaultName, out T value)) { value.Dispose(); return true; }
      return false;
    }

    /// <inheritdoc />
    public virtual bool RemoveRange(IEnumerable<string> vaultNames)
    {
      bool working = true;
      foreach (var v in vaultNames) { working &= Remove(v); }
      return working;
    }
    #endregion
    #region Clean Up
    private bool disposed;
    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
      if (disposed) return;
      // Set before calling the base, so repeated calls skip it.
      disposed = true;

      base.Dispose(disposing);
    }
    #endregion
  }
}
