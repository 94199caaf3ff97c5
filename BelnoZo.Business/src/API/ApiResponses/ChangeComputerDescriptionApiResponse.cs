/*
 * Wraps the reply to a computer description change; on success the constructor reloads the XML but
 * reads nothing from it, so callers only get the status and message that BaseApiResponse provides.
 */
using System;
using System.Xml;


namespace BelnoZo.Business.API.ApiResponses
{
    public class ChangeComputerDescriptionApiResponse : BaseApiResponse
    {
        public ChangeComputerDescriptionApiResponse(Int32 pStatus, String pMessage) : base(pStatus, pMessage) {
                
        }

        public ChangeComputerDescriptionApiResponse(String pXml) : base(pXml)
        {
            if (this.Success)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(pXml);
            }
        }
    }
}
