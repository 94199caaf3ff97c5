/*
 * Wraps a dashboard vault reference, set once at construction and then exposed read-only.
 */
namespace Client.Vault.Dashboard
{
    public class DashboardVaultEventArgs
    {
        public IDashboardVault Vault { get; }
        public DashboardVaultEventArgs(IDashboardVault pVault)
        {
            Vault = pVault;
        }
    }
}
