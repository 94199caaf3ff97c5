/*
 * Builds the outgoing request that adds an existing account. The constructor hands the password
 * and location ID to the base message with an empty first argument, stores the email and computer
 * description escaped, and sets Task. ToString inserts Email and LocationName elements right after
 * the base message's opening Body tag.
 */
using System;
using System.Text;
using Utilities;
using BelnoZo.Data;
using BelnoZo.Data.Actions;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    /// <summary>
    /// Represents a pipe message for adding a user from a team account
    /// </summary>
    public class AddExistingAccountPipeMsg : BasePipeMsg
    {
        private const string _strEmailTag = "Email";
        private const string _strLocationNameTag = "LocationName";
        
        private string Email
        {
            set
            {
                _strEmailElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(_strEmailElement); }
        }

        private string ComputerDescription
        {
            set
            {
                // Like Email, the description is stored escaped, so ToString writes it
                // as XML text.
                _strComputerDescriptionElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(_strComputerDescriptionElement); }
        }
        private string _strEmailElement = "";
        private string _strComputerDescriptionElement = "";

        public AddExistingAccountPipeMsg(string pPassword, string pLocationID, string pEmail, string pDescription) 
        : base("", pPassword, pLocationID)
        {
            Email = pEmail;
            ComputerDescription = pDescription;
            // This is set after the base constructor has run, so it replaces any Task value
            // assigned there.
            Task = "AddExistingAccount";
        }

        public override string ToString()
        {
            StringBuilder oStringBuilder = new StringBuilder();
            oStringBuilder.Append("<" + AddExistingAccountPipeMsg._strEmailTag + ">" + _strEmailElement + "</" + AddExistingAccountPipeMsg._strEmailTag + ">");
            // The computer description is written under the LocationName tag, not under a tag of
            // its own name.
            oStringBuilder.Append("<" + AddExistingAccountPipeMsg._strLocationNameTag + ">" + _strComputerDescriptionElement + "</" + AddExistingAccountPipeMsg._strLocationNameTag + ">");

            string strCommandMsgElement = base.ToString();
            // IndexOf finds the first "Body"; adding its length and 1 skips "Body>", so both
            // elements land straight after "<Body>". For example, with B at 40, the insert point
            // is 45.
            strCommandMsgElement = strCommandMsgElement.Insert(strCommandMsgElement.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, oStringBuilder.ToString());
            
            return strCommandMsgElement;
        }
    }
}
