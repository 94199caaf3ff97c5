using AuthenticatedConnection.Auth;
using System.Collections.Generic;

namespace AuthenticatedConnection.Providers
{
    /// <summary>
    /// Interface for providing Authentication providers
    /// </summary>
    public interface IAuthInfoProvider
    {
		/// <summary>
		/// Passed as milliseconds to Task.Wait on each logon request.
		/// </summary>
		int WebRequestTimeOut {get;}
        List<AuthInfo> GetAuthInfo();
    }
}
