/*
 * Parses a user-list message with a resolver-free XmlDocument, copying the WorkspaceName text
 * through the escaping setter and keeping the Body and Users elements as live nodes of that
 * document. ToString splices Body's inner XML into the base output, so it reflects the parsed or
 * in-place edited nodes, not later changes to WorkspaceName.
 */
using System;
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
	public class UpdateUserListPipeMsg : BasePipeMsg
	{
		public string WorkspaceName
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(workspaceNameElement);
			}
			set
			{
				workspaceNameElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		protected string workspaceNameElement = "";

		protected XmlNode bodyNode;
		private XmlNode Body
		{
			get
			{
				return bodyNode;
			}
			set
			{
				bodyNode = value;
			}

		}

		protected const string workspaceNameTag = "WorkspaceName";
		protected const string usersTag = "Users";
		protected XmlNode usersNode;

		public XmlNode Users
		{
			get
			{
				return usersNode;
			}
			set
			{
				usersNode = value;
			}
		}

		public UpdateUserListPipeMsg(string xml) : base(xml)
		{
			Task = "UpdateUserList";
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			// A missing WorkspaceName element makes SelectSingleNode return null, and reading
			// InnerText then throws.
			WorkspaceName = doc.SelectSingleNode(@"/PipeMsg/Body/WorkspaceName").InnerText;
			Body = doc.SelectSingleNode(@"/PipeMsg/Body");
			Users = doc.SelectSingleNode(@"/PipeMsg/Body/Users");
		}

		public override string ToString()
		{
			string result = base.ToString();
			return result.Insert(result.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, Body.InnerXml);
		}
	}
}
