/*
 * Builds the pipe message that sends a new computer description for an account, inserting one
 * ComputerDescription element into the base body after the body tag.
 */
using System;
using System.Text;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    public class UpdateComputerDescriptionPipeMsg : BasePipeMsg
    {
        private const string _strComputerDescriptionTag = "ComputerDescription";

        private string _strComputerDescriptionElement = "";

        public UpdateComputerDescriptionPipeMsg(string pAccountName, string pPassword, string pLocationID, string pDescription) : base(pAccountName, pPassword, pLocationID)
        {
            Task = "UpdateComputerDescription";

            // Escaped once here in the constructor rather than through a property setter; ToString
            // writes the field unchanged.
            _strComputerDescriptionElement = EscapeXml.escapeIllegalXml(pDescription);
        }

        public override string ToString()
        {
            StringBuilder strbldInsertContents = new StringBuilder();
            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strComputerDescriptionTag, _strComputerDescriptionElement));
            
            string strReturnContents = base.ToString();
            strReturnContents = strReturnContents.Insert(strReturnContents.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, strbldInsertContents.ToString());
            return strReturnContents;
        }
    }
}
