/*
 * Builds the account-status request. It passes only the location ID to the base message, with
 * empty strings for the other two arguments, stores the email escaped and sets Task. ToString
 * inserts a single Email element after the opening Body tag.
 */
using System;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    public class CheckAccountStatusPipeMsg : BasePipeMsg
    {
        private const string _strEmailTag = "Email";

        private string _strEmailElement = "";

        private string Email
        {
            set
            {
                _strEmailElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(_strEmailElement); }
        }

        public CheckAccountStatusPipeMsg(string pLocationID, string pEmail) : base("", "", pLocationID)
        {
            Email = pEmail;
            Task = "CheckAccountStatus";
        }

        public override string ToString()
        {
            string strElementNoXml = "<" + _strEmailTag + ">" + _strEmailElement + "</" + _strEmailTag + ">";

            string strElement = base.ToString();
            // The +1 skips the '>' after "Body", so the Email element becomes the first child of
            // Body.
            strElement = strElement.Insert(strElement.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, strElementNoXml); // Work out index of where we will start adding our information
            return strElement;
        }
    }
}
