/*
 * Collects the E2FLinks/E2FLink elements of a successful search reply into E2FLink objects; failed
 * replies use the two-argument constructor and leave the list empty.
 */
using ClientAPI.Response.Object;
using System.Collections.Generic;
using System.Xml;

namespace ClientAPI.Response
{
    public class SearchE2FLinkResponse : Response
    {

        public List<E2FLink> E2FLinks = new List<E2FLink>();

        public SearchE2FLinkResponse(Status pStatus, string pMessage) : base(pStatus, pMessage)
        {
        }

        public SearchE2FLinkResponse(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage)
        {
            var nodes = pXml.SelectNodes("E2FLinks/E2FLink");
            foreach (XmlNode linkNode in nodes)
            {
                // Each link needs WorkspaceName, Prefix and Path children; a missing one throws,
                // and ResponseFactory then reports the reply as Status.Exception.
                var e2fLink = new E2FLink(
                    linkNode.SelectSingleNode("WorkspaceName").InnerText,
                    linkNode.SelectSingleNode("Prefix").InnerText,
                    linkNode.SelectSingleNode("Path").InnerText
                    );

                E2FLinks.Add(e2fLink);

            }
        }
    }
}
