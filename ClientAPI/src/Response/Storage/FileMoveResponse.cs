/*
 * Move result with no fields: both constructors keep only status and message, and the XML
 * constructor ignores the node.
 */
using System.Xml;

namespace ClientAPI.Response.Storage
{
    public class FileMoveResponse : Response
    {
        public FileMoveResponse(Status pStatus, string pMessage) : base(pStatus, pMessage)
        {
        }

        public FileMoveResponse(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage)
        {
        }
    }
}
