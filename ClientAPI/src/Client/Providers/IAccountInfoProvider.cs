/*
 * Splits accounts into logged-on and logged-off sets; ApiPoller.Poll sends one request for each
 * logged-on entry.
 */
namespace ClientAPI.Client.Providers
{
    using System.Collections.Generic;

    public interface IAccountInfoProvider
    {
        IEnumerable<AccountInfo> GetLoggedOnAccountInfos();

        IEnumerable<AccountInfo> GetLoggedOffAccountInfos();
    }
}
