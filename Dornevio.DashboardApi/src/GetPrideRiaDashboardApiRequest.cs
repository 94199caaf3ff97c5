/*
 * Builds a GetPrideRia request for a path on a fileserver. It carries expiry days, a download
 * limit, a notify flag, an access password, a subject and a message, with the numbers and the bool
 * sent as ToString text.
 */
namespace Dornevio.DashboardApi
{
    public class GetPrideRiaDashboardApiRequest : BaseDashboardApiRequest
    {
        public GetPrideRiaDashboardApiRequest(string pFileserverName, string pPath, int pExpiryDays, int pExpiryDownloads, bool pNotify, string pAccessPassword, string pSubject, string pMessage)
            : base("GetPrideRia")
        {
            setParamater("FileserverName", pFileserverName);
            setParamater("Path", pPath);
            setParamater("ExpiryDays", pExpiryDays.ToString());
            setParamater("ExpiryDownloads", pExpiryDownloads.ToString());
            setParamater("Notify", pNotify.ToString());
            // A null password, subject or message throws in setParamater, so pass an empty string
            // instead.
            setParamater("AccessPassword", pAccessPassword);
            setParamater("Subject", pSubject);
            setParamater("Message", pMessage);
            setParamater("Access", string.Empty); // the client reads it last and requires it; empty = the link's default access
        }
    }
}
