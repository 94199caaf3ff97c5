/*
 * Proxy logon view: credentials go in and out as a NetworkCredential or as separate user-name and
 * password strings.
 */
using System.Net;

namespace BelnoZo.Presentation.Interfaces
{
    public interface IProxyLogon : IForm
    {
        event ClickEventHandler okClicked;
        event ClickEventHandler cancelClicked;

        string getUserName();
        string GetPassword();
        void setCredentials(NetworkCredential pValue);
        NetworkCredential getCredentials();
        void setUrl(string pValue);
    }
}
