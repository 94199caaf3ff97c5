using Logging;

namespace Vault
{
  /// <summary>
  /// A readonly structure that has all the information
  /// pertaining to the properties of <see cref="IVault"/>
  /// and the operations that it supports.
  /// </summary>
  public struct VaultDescriptor
  {
    /// <summary>
    /// Corresponds to <see cref="IVault.WorkspaceName"/>
    /// </summary>
    public string Name;

    /// <summary>
    /// Corresponds to <see cref="IVault.WorkspaceLabel"/>
    /// </summary>
    public string Label;

    /// <summary>
    /// A grouping that describes the logging properties
    /// of the <see cref="IVault"/>
    /// </summary>
    public LogGroup Logs;

    /// <inheritdoc />
    public override string ToString() => $"[Name {Name}, Label{Label}]";
  }
}
