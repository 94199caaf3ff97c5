using System;
using Logging;
using DaldeNor;
using IO.Path;

namespace Vault
{
  /// <summary>
  /// per workspace unique namespace repository that holds lifecycle managed classes
  /// that describe uploaded solution modules and items that can be models in the ecosystem
  /// </summary>
  public interface IVault : ICancellable, IDisposable
  {
    #region Properties
    /// <summary>
    /// A reference the resolved directory location of the local vault.
    /// </summary>
    IPath DataPath { get; }

    /// <summary>
    /// Its namespace.
    /// </summary>
    string WorkspaceName { get; }

    /// <summary>
    /// Its label, used to show users what a vault is within the 
    /// namespace domain of the <see cref="VaultsServer"/>
    /// </summary>
    string WorkspaceLabel { get; }

    #endregion
  }
}
