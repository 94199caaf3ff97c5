/*
 * Builds the pipe message that asks for the account confirmation mail to be sent again to an email
 * address. It passes empty account name and password to the base, and ToString inserts one Email
 * element with the escaped address into the base body.
 */
using System;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    public class ResendConfirmAccountMailPipeMsg : BasePipeMsg
    {
        protected const string _strEmailTag = "Email";

		protected string _strEmailElement = "";

        private string Email
        {
            get { return EscapeXml.unEscapeIllegalXml(_strEmailElement); }
            set { _strEmailElement = EscapeXml.escapeIllegalXml(value); }
        }

        public ResendConfirmAccountMailPipeMsg(string pLocationID, string pEmail) : base("", "", pLocationID)
        {
            Email = pEmail;
            Task = "ResendConfirmAccountMail";
        }

        public override string ToString()
        {
			// The field already holds the escaped address from the Email setter.
			string strhInsertContents = string.Format("<{0}>{1}</{0}>", _strEmailTag, _strEmailElement);
			string strReturnContents = base.ToString();
			strReturnContents = strReturnContents.Insert(strReturnContents.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, strhInsertContents);

			return strReturnContents;
		}
	}
}
