/*
 * Builds the pipe message that reports marketing questions and their answers for an account. The
 * dictionary is kept as given and read only in ToString, which writes one MarketingQuestion
 * element per entry, each holding a Question and an Answer, and inserts the block into the base
 * body.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    public class SendMarketingQuestionsPipeMsg : BasePipeMsg
    {
		private Dictionary<string, string> _dicMarketingQuestions;
		private string _strMarketingTag = "MarketingQuestion";
		private string _strMarketingAnswerTag = "Answer";
		private string _strMarketingQuestionTag = "Question";

		public SendMarketingQuestionsPipeMsg(string pAccountName, string pPassword, string pLocationID, Dictionary<string, string> pMarketingQuestions)
            : base(pAccountName, pPassword, pLocationID)
        {
			// Stored by reference, so entries added before ToString runs appear in the output, and
			// a null dictionary throws only when ToString iterates it.
			_dicMarketingQuestions = pMarketingQuestions;
            Task = "SendMarketingQuestions";
        }

		public override string ToString()
		{
			string strReturnContents = base.ToString();

			StringBuilder strbldInsertContents = new StringBuilder();
			// Questions and answers are written with XML escaping. An empty dictionary inserts
			// nothing.
			foreach (KeyValuePair<string, string> kvpItem in _dicMarketingQuestions)
			{
				// For {"Size": "10"} this writes
				// <MarketingQuestion><Question>Size</Question><Answer>10</Answer></MarketingQuestion>.
				strbldInsertContents.Append(string.Format("<{0}>", _strMarketingTag));
				strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strMarketingQuestionTag, EscapeXml.escapeIllegalXml(kvpItem.Key)));
				strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strMarketingAnswerTag, EscapeXml.escapeIllegalXml(kvpItem.Value)));
				strbldInsertContents.Append(string.Format("</{0}>", _strMarketingTag));
			}

			strReturnContents = strReturnContents.Insert(strReturnContents.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, strbldInsertContents.ToString());

			return strReturnContents;
		}
	}
}
