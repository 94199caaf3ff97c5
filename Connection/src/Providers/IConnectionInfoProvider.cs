/*
 * Supplies host, port and secure flag for each connection attempt.
 */
using Connection.Data;

namespace Connection.Providers
{
    public interface IConnectionInfoProvider
    {
        ConnectionSettings GetConnectionSettings();
    }
}
