/*
 * Upload result with no fields: both constructors keep only status and message, and the XML
 * constructor ignores the node.
 */
using System.Xml;

namespace ClientAPI.Response.Storage
{
    public class FileUploadResponse : Response
    {
        public FileUploadResponse(Status pStatus, string pMessage) : base(pStatus, pMessage)
        {
        }

        public FileUploadResponse(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage)
        {
        }
    }
}
