/*
 * Turns a successful pending-invites reply into a list of Vaults, one for each Fileserver element
 * under the root's Fileservers element. The base constructor handles status and message. Only when
 * Success holds is the XML loaded again and walked, with each Label and Name passed through
 * unEscapeIllegalXml. Nothing here is caught, so a Fileserver without Label or Name throws
 * NullReferenceException out of the constructor.
 */
using System.Collections.Generic;
using System.Xml;

namespace BelnoZo.Business.API.ApiResponses
{
    public class GetPendingInvitesApiResponse : BaseApiResponse
    {
        XmlNodeList _fileserversXmlNodes;
        List<Vaults> _pendingInvites;
        protected const string _strFileserversTag = "Fileservers";
        protected const string _strFileserverTag = "Fileserver";
        protected const string _strLabelTag = "Label";
        protected const string _strNameTag = "Name";

        public GetPendingInvitesApiResponse(int pStatus, string pMessage)
            : base(pStatus, pMessage)
        {

        }

        public GetPendingInvitesApiResponse(string pXml)
            : base(pXml)
        {
            if (Success)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(pXml);
                XmlNode rootNode = xmlDoc.SelectSingleNode(_strRootTag);

                FileserversXmlNodes = rootNode.SelectNodes(_strFileserversTag + "/" + _strFileserverTag);

                _pendingInvites = new List<Vaults>();

                foreach (XmlNode fileserverNode in FileserversXmlNodes)
                {
                    Vaults workspace = new Vaults();
                    workspace.Label = Utilities.EscapeXml.unEscapeIllegalXml(fileserverNode.SelectSingleNode(_strLabelTag).InnerText);
                    workspace.Name = Utilities.EscapeXml.unEscapeIllegalXml(fileserverNode.SelectSingleNode(_strNameTag).InnerText);

                    _pendingInvites.Add(workspace);
                }
            }
        }

        private System.Xml.XmlNodeList FileserversXmlNodes
        {
            get
            {
                return _fileserversXmlNodes;
            }
            set
            {
                _fileserversXmlNodes = value;
            }
        }

        /// <summary>
        /// Null when the reply was unsuccessful or the (status, message) constructor was used. An
        /// empty list when the reply has no Fileserver elements.
        /// </summary>
        public List<Vaults> PendingInvites
        {
            get { return _pendingInvites; }
        }

        /// <summary>
        /// Holder for one invite's Label and Name as filled in by the parsing loop.
        /// </summary>
        public class Vaults
        {
            string _label;
            string _name;

            public Vaults()
            {
            }

            public Vaults(string pLabel, string pName)
            {
            }

            public string Label
            {
                get { return _label; }
                set { _label = value; }
            }

            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
        }
    }
}
