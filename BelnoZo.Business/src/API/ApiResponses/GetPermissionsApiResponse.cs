/*
 * Keeps the raw Permissions node from a successful reply. The node is null when the root has none,
 * and nothing in this class turns it into the Permissions list.
 */
using System.Collections.Generic;
using System.Xml;

namespace BelnoZo.Business.API.ApiResponses
{
    public class GetPermissionsApiResponse : BaseApiResponse
    {
        private const string _permissionsTag = "Permissions";

        public GetPermissionsApiResponse(int pStatus, string pMessage)
            : base(pStatus, pMessage)
        {
        }

        public GetPermissionsApiResponse(string pXml)
            : base(pXml)
        {
            if (Success)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(pXml);
                XmlNode rootNode = xmlDoc.SelectSingleNode(_strRootTag);

                PermissionsXml = rootNode.SelectSingleNode(_permissionsTag);
            }
        }

        public XmlNode PermissionsXml { get; private set; }
        /// <summary>
        /// Not assigned in this class, so it stays null until a caller sets it.
        /// </summary>
        public List<Permission> Permissions { get; set; }
    }
}
