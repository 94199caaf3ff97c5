using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace BelnoZo.Business.Saml
{
    /// <summary>Written from its caller (LogonApiTask): a user name and password for one sign-in method
    /// ("NTLM", "Basic", ...) at the identity provider.</summary>
    public class Credential
    {
        public Uri IDPUri { get; set; }
        public string AuthMethod { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    /// <summary>Reports the end of a SAML logon: the controller's XML reply, or the error that stopped it.</summary>
    public delegate void SamlAuthenticationCompleted(string pResponseXml, Exception pException);

    /// <summary>
    /// Written from its caller (LogonApiTask): runs a SAML logon as a browser would. It opens the controller's logon
    /// address, follows the redirects to the identity provider and back (keeping the cookies of the session), posts
    /// the HTML forms that carry SAMLRequest/SAMLResponse on to their action, and ends with the controller's XML
    /// reply. When the identity provider asks for a sign-in (HTTP 401) that no given credential answers, it raises
    /// AuthenticationIsRequested with the provider's address and the methods it offers, and stops.
    /// </summary>
    public class SamlConnector
    {
        private const int MaxSteps = 20;
        private readonly CookieContainer _cookies;

        public event AuthenticationRequested AuthenticationIsRequested;
        public event SamlAuthenticationCompleted SamlAuthenticationWasCompleted;

        public SamlConnector(CookieContainer pCookieContainer)
        {
            _cookies = pCookieContainer ?? new CookieContainer();
        }

        public void Connect(Uri pUrl)
        {
            Connect(pUrl, new Credential[0]);
        }

        public void Connect(Uri pUrl, Credential[] pCredentials)
        {
            Task.Run(() => run(pUrl, pCredentials ?? new Credential[0]));
        }

        private void run(Uri pUrl, Credential[] pCredentials)
        {
            string xml = null;
            Exception error = null;
            try
            {
                xml = follow(pUrl, pCredentials);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            if (xml != null || error != null)
                SamlAuthenticationWasCompleted?.Invoke(xml, error);
        }

        /// <summary>The controller's XML reply, or null when the provider asked for a sign-in (event raised).</summary>
        private string follow(Uri pUrl, Credential[] pCredentials)
        {
            Uri url = pUrl;
            string form = null;
            for (int step = 0; step < MaxSteps; step++)
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.CookieContainer = _cookies;
                request.AllowAutoRedirect = true;
                request.Timeout = Settings.WebRequestTimeOut;
                request.Credentials = credentialsFor(url, pCredentials);
                if (form != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    byte[] body = Encoding.UTF8.GetBytes(form);
                    using (Stream s = request.GetRequestStream())
                        s.Write(body, 0, body.Length);
                }
                string text;
                Uri answeredBy;
                try
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        text = reader.ReadToEnd();
                        answeredBy = response.ResponseUri;
                    }
                }
                catch (WebException ex) when (ex.Response is HttpWebResponse r && r.StatusCode == HttpStatusCode.Unauthorized)
                {
                    List<string> methods = r.Headers.GetValues("WWW-Authenticate")?.Select(h => h.Split(' ')[0]).Distinct().ToList() ?? new List<string>();
                    if (request.Credentials != null)
                        throw new WebException("The identity provider " + r.ResponseUri.Host + " refused the given credentials", ex);
                    AuthenticationIsRequested?.Invoke(this, new Uri(r.ResponseUri.GetLeftPart(UriPartial.Authority)), methods);
                    return null;
                }
                if (text.TrimStart().StartsWith("<?xml") || text.TrimStart().StartsWith("<Response"))
                    return text;
                Match action = Regex.Match(text, "<form[^>]*action=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                var fields = Regex.Matches(text, "<input[^>]*>", RegexOptions.IgnoreCase).Cast<Match>()
                    .Select(m => (name: attribute(m.Value, "name"), value: attribute(m.Value, "value")))
                    .Where(f => f.name != null).ToList();
                if (!action.Success || !fields.Any(f => f.name == "SAMLResponse" || f.name == "SAMLRequest"))
                    throw new InvalidDataException("Unexpected reply from " + answeredBy + " during the SAML logon");
                url = new Uri(answeredBy, WebUtility.HtmlDecode(action.Groups[1].Value));
                form = string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.name) + "=" + WebUtility.UrlEncode(WebUtility.HtmlDecode(f.value ?? ""))));
            }
            throw new InvalidDataException("The SAML logon did not end after " + MaxSteps + " steps");
        }

        private static string attribute(string pTag, string pName)
        {
            Match m = Regex.Match(pTag, pName + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }

        private static ICredentials credentialsFor(Uri pUrl, Credential[] pCredentials)
        {
            var cache = new CredentialCache();
            bool any = false;
            foreach (Credential c in pCredentials.Where(c => c.IDPUri == null || c.IDPUri.Host == pUrl.Host))
            {
                cache.Add(new Uri(pUrl.GetLeftPart(UriPartial.Authority)), c.AuthMethod, new NetworkCredential(c.Username, c.Password));
                any = true;
            }
            return any ? cache : null;
        }
    }
}
