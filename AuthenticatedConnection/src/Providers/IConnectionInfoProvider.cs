using AuthenticatedConnection.Data;

namespace AuthenticatedConnection.Providers
{
    /// <summary>
    /// Interface for providing Connection providers
    /// </summary>
    public interface IConnectionInfoProvider
    {
        /// <summary>
        /// Read once per connection attempt.
        /// </summary>
        ConnectionSettings GetConnectionSettings();
    }
}
