/*
 * Sends a dictionary of marketing question answers together with the account's server user name,
 * password and the location ID; RunHandler does nothing with the default response.
 */
using System.Collections.Generic;
using BelnoZo.Business.Pipe.PipeMsgs.Send;
using BelnoZo.Business.Pipe.PipeMsgs.Response;

namespace BelnoZo.Business.Pipe.PipeTasks
{
	public class SendMarketingQuestionsPipeTask : BasePipeTask<DefaultPipeMsgResponse>
	{

		public SendMarketingQuestionsPipeTask(Account pAccount, Dictionary<string, string> pMarketingQuestions)
		{
			PipeMsg = new SendMarketingQuestionsPipeMsg(pAccount.ServerUserName, pAccount.Password, Settings.LocationID.ToString(), pMarketingQuestions);
		}

		public override void RunHandler(DefaultPipeMsgResponse pResponse)
		{}
	}
}
