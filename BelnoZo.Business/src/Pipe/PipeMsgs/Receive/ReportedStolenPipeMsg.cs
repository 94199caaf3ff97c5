/*
 * Passes the XML to API.ApiResponses.PipeMsgs.BasePipeMsg rather than the Pipe BasePipeMsg, sets
 * Task to "ReportedStolen", and adds no body fields.
 */
namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    public class ReportedStolenPipeMsg : API.ApiResponses.PipeMsgs.BasePipeMsg
    {
        public ReportedStolenPipeMsg(string xml)
            : base(xml)
        {
            this.Task = "ReportedStolen";

        }

        public override string ToString()
        {
            string s = base.ToString();

            return s;
        }
    }
}
