// Stand-in for the Google Data API .NET client (Google.GData.Client, .Contacts, .Extensions; not served by any
// registry), a sign-in service that is not rebuilt: only the members the GMail address-book import calls. It makes
// no network call; a query answers that the contacts service can't be reached, the import's unknown-error path.
using System.Collections.Generic;
using System.Net;
using Google.GData.Client;
using Google.GData.Extensions;

namespace Google.GData.Client
{
    public class GDataRequestFactory
    {
        public IWebProxy Proxy { get; set; }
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
        public int NumberToRetrieve { get; set; }

        public ContactsQuery(string uri) { }

        public static string CreateContactsUri(string user) => user;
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
        public GDataRequestFactory RequestFactory { get; set; } = new GDataRequestFactory();

        public ContactsService(string applicationName) { }

        public void setUserCredentials(string username, string pwd) { }

        public ContactsFeed Query(ContactsQuery query) =>
            throw new WebException("The contacts service can't be reached: this stand-in makes no network call", WebExceptionStatus.ConnectFailure);
    }
}
