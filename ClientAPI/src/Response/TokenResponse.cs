/*
 * Response that reads an optional Token element into AuthToken; its failure constructor throws
 * NotLoggedOnException on Status.NotLoggedIn.
 */
using System;
using System.Xml;

namespace ClientAPI.Response
{
    public class TokenResponse : Response
    {
        public TokenResponse(Status pStatus, string pMessage) : base(pStatus, pMessage) {
            // This throw passes out through ResponseFactory and Sender to the caller.
            if (pStatus == Status.NotLoggedIn) {
                throw new Exceptions.NotLoggedOnException(pStatus);
            }        
        }

        public TokenResponse(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage)
        {
            // A null node or an absent Token leaves AuthToken null, and errors while reading it
            // are swallowed.
            if (pXml != null)
            {
                try {
                    var token=pXml.SelectSingleNode("Token");
                    if (token!=null){ AuthToken = token.InnerText;}
                }
                catch (Exception )
                {
                }
            }
        }

        public string AuthToken { get; }
    }
}
