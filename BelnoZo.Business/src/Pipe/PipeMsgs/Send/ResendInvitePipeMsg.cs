/*
 * Builds the pipe message that asks for an invitation to be sent again to one email address,
 * identified only by location ID. The Email setter stores the address XML-escaped, and ToString
 * splices a single Email element into the base body after the body tag.
 */
using System;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    public class ResendInvitePipeMsg : BasePipeMsg
    {
        protected const string _strEmailTag = "Email";

		protected string _strEmailElement = "";

        private string Email
        {
            get { return EscapeXml.unEscapeIllegalXml(_strEmailElement); }
            set { _strEmailElement = EscapeXml.escapeIllegalXml(value); }
        }

        public ResendInvitePipeMsg(string pLocationID, string pEmail) : base("", "", pLocationID)
        {
            Email = pEmail;
            Task = "ResendInvite";
        }

        public override string ToString()
        {
			string strhInsertContents = string.Format("<{0}>{1}</{0}>", _strEmailTag, _strEmailElement);
			string strReturnContents = base.ToString();
			strReturnContents = strReturnContents.Insert(strReturnContents.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, strhInsertContents);

			return strReturnContents;
		}
	}
}
