using DaldeNor;
using ErrorHandling;
using BelnoZo.Business.API;
using Logging;

namespace BelnoZo.Presentation
{
    /// <summary>
    /// The other half of the partial class, written from its caller (localDataRemoved): the server's answer to the
    /// theft-guard success call that says this installation has shredded its data.
    /// </summary>
    public partial class ReportStolenTask
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(ReportStolenTask));

        /// <summary>A refusal is reported; the local data is gone either way.</summary>
        private void theftGuardSuccessApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<BaseApiResponse> e)
        {
            ((IApiTask<BaseApiResponse>)sender).OnApiMsgHandled -= theftGuardSuccessApiTask_OnApiMsgHandled;
            if (e.Response.Success)
                log.Info("The server took note that this installation removed its data.");
            else
                Singleton<ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.SHRLDH0002,
                    string.Format("The server refused the shredded status: {0} {1}", e.Response.Status, e.Response.Message));
        }
    }
}
