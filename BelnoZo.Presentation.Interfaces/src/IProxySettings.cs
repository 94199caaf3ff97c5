/*
 * Proxy settings view contract: each field of the proxy setup, mode, type, address, port,
 * credential flag, user name and password, has a get/set pair, and OK and cancel are parameterless
 * clicks.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IProxySettings : IForm
    {
        event ClickEventHandler okClicked;
        event ClickEventHandler cancelClicked;

        GUIProxySetting getSelectedProxySetting();
        void setSelectedProxySetting(GUIProxySetting pSelectedProxySetting);
        GUIProxyType getSelectedProxyType();
        void setSelectedProxyType(GUIProxyType pSelectedProxyType);
        string getProxyServerAddress();
        void setProxyServerAddress(string pProxyServerAddress);
        /// <summary>
        /// Port is an int, so the contract itself doesn't confine it to the 0 to 65535 TCP range.
        /// </summary>
        int getProxyServerPort();
        void setProxyServerPort(int pProxyServerPort);
        bool getCredentialsRequired();
        void setCredentialsRequired(bool pCredentialsRequired);
        string getProxyUsername();
        void setProxyUsername(string pProxyUsername);
        string getProxyPassword();
        void setProxyPassword(string pProxyPassword);
    }
}
