/*
 * Builds the pipe message that asks for an account's status by email; it carries no account name
 * or password, only the location ID, and ToString inserts a single Email element holding the
 * escaped address into the base body.
 */
using System;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    public class GetAccountStatusPipeMsg : BasePipeMsg
    {
        private const string _strEmailTag = "Email";

		private string _strEmailElement = "";

        private string Email
        {
            get { return EscapeXml.unEscapeIllegalXml(_strEmailElement); }
            set { _strEmailElement = EscapeXml.escapeIllegalXml(value); }
        }

        public GetAccountStatusPipeMsg(string pLocationID, string pEmail) : base("", "", pLocationID)
        {
            Email = pEmail;
            Task = "GetAccountStatus";
        }

        public override string ToString()
        {
			// The field was already escaped by the Email setter, so it is written as is.
			string strhInsertContents = string.Format("<{0}>{1}</{0}>", _strEmailTag, _strEmailElement);
			string strReturnContents = base.ToString();
			strReturnContents = strReturnContents.Insert(strReturnContents.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, strhInsertContents);

			return strReturnContents;
		}
	}
}
