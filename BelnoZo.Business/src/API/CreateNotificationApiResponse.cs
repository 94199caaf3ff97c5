/*
 * Response to a CreateNotification request. It is built either from a status and message or from
 * response xml that the base class parses first. When the base reports Success, the xml is loaded
 * again with external resolution disabled.
 */
using System;
using System.Xml;
using Utilities;

namespace BelnoZo.Business.API
{
    public class CreateNotificationApiResponse : BaseApiResponse
    {
        public CreateNotificationApiResponse(Int32 pStatus, String pMessage): base(pStatus, pMessage)
        {
        }

        public CreateNotificationApiResponse(string pXml): base(pXml)
        {
            if (Success)
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(pXml);
                XmlNode rootNode = doc.SelectSingleNode(_strRootTag);
            }
        }
    }
}
