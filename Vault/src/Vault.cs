using DaldeNor;
using IO.Path;

namespace Vault
{
  /// <inheritdoc cref="DaldeNor.CriticalCancelation" />
  public class Vault : Cancellable, IVault
  {
    #region Indexer
    /// <inheritdoc cref="IVault" />
    public string WorkspaceName { get; private set; }

    /// <inheritdoc cref="IVault" />
    public string WorkspaceLabel { get; private set; }

    /// <inheritdoc cref="IVault" />
    public IPath DataPath { get; protected set; } 
    #endregion
    #region Construct

    /// <summary>
    /// Instatiate a new <see cref="Vault"/> with the given 
    /// workspace name and label property.
    /// </summary>
    /// <param name="pWorkspaceName"></param>
    /// <param name="pWorkspaceLabel"></param>
    public Vault(string pWorkspaceName, string pWorkspaceLabel)
    {
      this.WorkspaceName = pWorkspaceName;
      this.WorkspaceLabel = pWorkspaceLabel;
    }

    /// <inheritdoc />
    ~Vault() => Dispose(false);
    #endregion  
    #region Cancel
    /// <inheritdoc cref="CriticalCancelation.DoCancel(ConfirmCancel, CancellationInfo)" />
    protected override void DoCancel(ConfirmCancel confirmCancel, CancellationInfo info)
    {
      // Cancellation is confirmed at once, so a vault never declines or delays a cancel request.
      confirmCancel.Confirm();
    }
    #endregion
    #region Clean Up
    private bool disposed;
    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
      if (disposed) return;
      // Set before calling the base so that a second Dispose call, from the finalizer or from the
      // registry, returns early and the base cleanup runs only once.
      disposed = true;

      // The base runs with the caller's flag, so managed cleanup happens only when disposing is
      // true.
      base.Dispose(disposing);
    }
    #endregion
  }
}
