using System.Collections.Generic;
using System.Net;

namespace BelnoZo.Business
{
    /// <summary>
    /// Written from its factory (IProxyCredentialFactory: getCredentials, getUsernames, deleteByUsername): a
    /// proxy user name and password, a row of the ProxyCredential table; the password is stored encrypted with the
    /// OS credential.
    /// </summary>
    public class ProxyCredential : global::Utilities.Business
    {
        public ProxyCredential(Dictionary<string, string> pData) : base(pData)
        {
        }

        public string Username
        {
            get => Data.TryGetValue("Username", out string v) ? v : null;
            set => Data["Username"] = value;
        }

        public string Password
        {
            get => Data.TryGetValue("PasswordEnc", out string v) && !string.IsNullOrEmpty(v) ? global::Utilities.Crypter.decryptWithOSCredential(v) : null;
            set => Data["PasswordEnc"] = value == null ? null : global::Utilities.Crypter.encryptWithOSCredential(value);
        }

        public ICredentials Credentials => new NetworkCredential(Username, Password);
    }
}
