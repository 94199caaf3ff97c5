/*
 * Skeleton for pipe message handlers. The constructor stores the message for subclasses to read
 * through PipeMsg. Handle logs the start, runs the subclass's ProcessMessage and logs completion.
 * Any exception from ProcessMessage is reported and swallowed, so one bad message does not reach
 * the caller.
 */
using ErrorHandling;
using Logging;
using DaldeNor;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using System;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
  public abstract class BasePipeMsgHandler
  {
    protected abstract void ProcessMessage();

    private BasePipeMsg _objPipeMsg;

    public BasePipeMsgHandler(BasePipeMsg pPipeMsg)
    {
      _objPipeMsg = pPipeMsg;
    }    

    public void Handle()
    {
      log.Info($"Running PipeMsg Handler of type '{GetType()}'.");
      try
      {
        ProcessMessage();
        // Logged only when ProcessMessage returned without throwing.
        log.Info($"Completed PipeMsg Handler of type '{GetType()}'.");
      }
      catch (Exception ex)
      {
        Singleton<ErrorReportManager>.Instance.Report(LogCode.PipeMsgHandlerDashboardAccountConfirmedError, $"An exception occurred while running handler of type '{GetType()}'. This PipeMsg will be ignored.", ex);
      }
    }

    protected BasePipeMsg PipeMsg
    {
      get
      {
        return _objPipeMsg;
      }
    }

    private static readonly ILog log = LogManager.GetClassLogger(typeof(BasePipeMsgHandler));
  }
}
