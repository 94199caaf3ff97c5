using System.Collections.Generic;
using System.Linq;

namespace Vault
{
  /// <summary>
  /// A factory creator fo this type of service that the application needs after
  /// it loads it and reflects upon the elements through the application by-laws.
  /// </summary>
  /// <typeparam name="T">The universal model type that is shared amongst the ecosystem.</typeparam>
  public interface IVaultFactory<T> where T : class, IVault
  {
    #region Methods

    /// <summary>
    /// Create a new instance of this type vault from the application loader
    /// </summary>
    /// <param name="desc"></param>
    /// <returns></returns>
    T Create(VaultDescriptor desc);
    #endregion
  }

  /// <summary>
  /// <para>
  /// A top level scope repository for loaded <see cref="IVault"/>
  /// instances that manage their own life cycle at runtime.
  /// </para>
  /// <para>
  /// Its namespace domain is the given <see cref="IAppRestApi"/>
  /// </para>
  /// </summary>
  public interface IVaults<T> where T : IVault
  {
    #region Methods
    /// <summary>
    /// Acticate given <see cref="IVault"/>
    /// </summary>
    /// <param name="vault">The vault to Add.</param>
    /// <returns>True iff the vault was added without issue.</returns>
    bool Add(T vault);

    /// <summary>
    /// Add multiple new vaults.
    /// </summary>
    /// <param name="vaults"></param>
    /// <returns></returns>
    bool AddRange(IEnumerable<T> vaults);

    /// <summary>
    /// Remove given <see cref="IVault"/> from the runtime
    /// </summary>
    /// <param name="vaultName">The name of the vault to remove from runtime.</param>
    /// <returns>True if the vault was deactivated from the reactor.</returns>
    bool Remove(string vaultName);

    /// <summary>
    /// Remove given <see cref="IVault"/> from the runtime
    /// </summary>
    /// <param name="vault">The vault to Remove.</param>
    /// <returns>True if the vault was deactivated from the reactor.</returns>
    bool Remove(T vault);

    /// <summary>
    /// Deactivate multiple vaults.
    /// </summary>
    /// <param name="vaultNames"></param>
    /// <returns></returns>
    bool RemoveRange(IEnumerable<string> vaultNames);

    /// <summary>
    /// Deactivate multiple vaults.
    /// </summary>
    /// <param name="vaults"></param>
    /// <returns></returns>
    bool RemoveRange(IEnumerable<T> vaults);
    #endregion
  }
}
