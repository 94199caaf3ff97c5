// Stand-in for the Google Data API .NET client (Google.GData.Client, .Contacts, .Extensions; not served by any
// registry): the members the GMail address-book import calls. Like the library, the service logs on through
// ClientLogin (service "cp") with the credentials given, then reads the contacts Atom feed with the token, through
// the request factory's proxy; a refused logon fails with the server's message ("Invalid credentials", ...).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Google.GData.Client;
using Google.GData.Extensions;

namespace Google.GData.Client
{
    public class GDataRequestFactory
    {
        public string ApplicationName { get; }
        public IWebProxy Proxy { get; set; }

        public GDataRequestFactory(string applicationName) { ApplicationName = applicationName; }
    }

    public class AtomTextConstruct
    {
        public string Text { get; set; }
    }
}

namespace Google.GData.Extensions
{
    public class EMail
    {
        public string Address { get; set; }
    }
}

namespace Google.GData.Contacts
{
    public class ContactsQuery
    {
        public string Uri { get; }

        /// <summary>max-results of the query; 0 leaves the server's default.</summary>
        public int NumberToRetrieve { get; set; }

        public ContactsQuery(string uri) { Uri = uri; }

        public static string CreateContactsUri(string user) => "https://www.google.com/m8/feeds/contacts/" + System.Uri.EscapeDataString(user) + "/full";
    }

    public class ContactEntry
    {
        public AtomTextConstruct Title { get; } = new AtomTextConstruct();
        public List<EMail> Emails { get; } = new List<EMail>();
    }

    public class ContactsFeed
    {
        public List<ContactEntry> Entries { get; } = new List<ContactEntry>();
    }

    public class ContactsService
    {
        public const string ClientLoginUrl = "https://www.google.com/accounts/ClientLogin";
        static readonly XNamespace Atom = "http://www.w3.org/2005/Atom", Gd = "http://schemas.google.com/g/2005";
        string user, password, token;

        public GDataRequestFactory RequestFactory { get; set; }

        public ContactsService(string applicationName) { RequestFactory = new GDataRequestFactory(applicationName); }

        public void setUserCredentials(string username, string pwd)
        {
            user = username;
            password = pwd;
            token = null;
        }

        WebClient Client()
        {
            var wc = new WebClient { Encoding = Encoding.UTF8 };
            if (RequestFactory.Proxy != null) wc.Proxy = RequestFactory.Proxy;
            return wc;
        }

        void Logon()
        {
            using (WebClient wc = Client())
            {
                var form = new NameValueCollection { { "accountType", "HOSTED_OR_GOOGLE" }, { "Email", user }, { "Passwd", password }, { "service", "cp" }, { "source", RequestFactory.ApplicationName } };
                string reply;
                try { reply = Encoding.UTF8.GetString(wc.UploadValues(ClientLoginUrl, form)); }
                catch (WebException ex) when (ex.Response != null)
                {
                    using (var r = new StreamReader(ex.Response.GetResponseStream()))
                        reply = r.ReadToEnd();
                    // ClientLogin answers Error=BadAuthentication or Error=CaptchaRequired.
                    if (reply.Contains("CaptchaRequired")) throw new InvalidOperationException("Captcha required", ex);
                    throw new InvalidOperationException("Invalid credentials", ex);
                }
                token = reply.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("Auth="))?.Substring(5)
                    ?? throw new InvalidOperationException("Invalid credentials");
            }
        }

        public ContactsFeed Query(ContactsQuery query)
        {
            if (token == null) Logon();
            string uri = query.Uri + (query.NumberToRetrieve > 0 ? (query.Uri.Contains("?") ? "&" : "?") + "max-results=" + query.NumberToRetrieve : "");
            using (WebClient wc = Client())
            {
                wc.Headers[HttpRequestHeader.Authorization] = "GoogleLogin auth=" + token;
                wc.Headers["GData-Version"] = "3.0";
                XDocument doc = XDocument.Parse(wc.DownloadString(uri));
                var feed = new ContactsFeed();
                foreach (XElement e in doc.Root.Elements(Atom + "entry"))
                {
                    var entry = new ContactEntry();
                    entry.Title.Text = (string)e.Element(Atom + "title") ?? "";
                    entry.Emails.AddRange(e.Elements(Gd + "email").Select(m => new EMail { Address = (string)m.Attribute("address") }));
                    feed.Entries.Add(entry);
                }
                return feed;
            }
        }
    }
}
