/*
 * Keeps the root node of a vault-creation reply and reads the fileserver name from it on demand.
 */
using System;
using System.Xml;

namespace BelnoZo.Business.API.ApiResponses
{
    public class CreateVaultApiResponse : BaseApiResponse
    {
        public XmlNode ResponseXML { get; private set; }
        
        /**
         * Tags
         **/
        private String _strFileserversTag = "Fileservers/Fileserver";

        /**
         * Properties
         **/
        public String FileserverName
        {
            // Evaluated on every access and returns the text of the first
            // Fileservers/Fileserver/Name under the root. Throws when ResponseXML is null, after a
            // failed reply or the status/message constructor, or when the path is missing.
            get
            {
                return this.ResponseXML.SelectSingleNode("Fileservers/Fileserver/Name").InnerText;
            }
        }

        // Two different constructors. Use the XML-based constructor normally.
        // Use the status and message based one for client-level errors.

        public CreateVaultApiResponse(Int32 pStatus, String pMessage)
            : base(pStatus, pMessage)
        {
        }


        public CreateVaultApiResponse(String pXml)
            : base(pXml)
        {
            if (this.Success)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(pXml);
                XmlNode root = doc.SelectSingleNode(_strRootTag);
                
                ResponseXML = root;
            }
        }
    }
}
