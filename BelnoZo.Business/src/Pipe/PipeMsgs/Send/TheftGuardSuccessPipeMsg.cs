/*
 * Builds the pipe message that reports a theft-guard success; it adds no body content and uses the
 * base output with its task name.
 */
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    public class TheftGuardSuccessPipeMsg : BasePipeMsg
    {
        public TheftGuardSuccessPipeMsg(string pLocationID) : base("", "", pLocationID)
        {
            Task = "TheftGuardSuccess";
        }
	}
}
