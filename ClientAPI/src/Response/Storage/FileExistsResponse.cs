/*
 * Reports whether a stored file exists, read from the true or false text of the FileExists
 * element.
 */
using System.Xml;

namespace ClientAPI.Response.Storage
{
    public class FileExistsResponse : Response
    {
        public FileExistsResponse(Status pStatus, string pMessage) : base(pStatus, pMessage)
        {
        }

        /// <summary>
        /// The XML is not passed to the base; without it, Exists stays false.
        /// </summary>
        public FileExistsResponse(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage)
        {
            Exists = bool.Parse(pXml.SelectSingleNode("FileExists").InnerText);
        }

        public bool Exists { get; }
    }
}
