/*
 * Keeps the Body element of a successful pipe response and splices its inner XML back into the
 * base text form in ToString.
 */
using System;
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Response
{
    public class CreateNewAccountAndWorkspacePipeMsgResponse : BasePipeMsgResponse
    {
        protected const string workspacesTag = "Workspaces";
        protected const string workspaceTag = "Workspace";

        protected XmlNode bodyNode;
        public XmlNode Body
        {
            get { return bodyNode; }
            set { bodyNode = value; }
        }

        public CreateNewAccountAndWorkspacePipeMsgResponse(int code, string description)
            : base(code, description)
        { }

        public CreateNewAccountAndWorkspacePipeMsgResponse(string xml)
            : base(xml)
        {
            if (Success)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);

                // SelectSingleNode yields null when no Body exists at that path, and ToString then
                // returns the base text unchanged.
                Body = doc.SelectSingleNode("/PipeMsgResponse/Body");
            }
        }

        public override string ToString()
        {
            string ret = base.ToString();

            if (Body == null)
                return ret;

            // The insert point is one character past the first occurrence of _strBodyTag in the
            // base text.
            return ret.Insert(ret.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, Body.InnerXml);
        }
    }
}
