/*
 * Marks the local account named in an account-confirmed pipe message as confirmed and saves it
 * through the account factory. The base class's Handle calls ProcessMessage. An unknown account
 * name is reported, and any exception is caught and reported here, so none reaches the base's own
 * catch.
 */
using ErrorHandling;
using DaldeNor;
using BelnoZo.Business;
using BelnoZo.Business.API.ApiResponses.PipeMsgs;
using System;

namespace BelnoZo.Presentation.PipeMsgHandlers
{
  public class AccountConfirmedPipeMsgHandler : BasePipeMsgHandler
  {
    private AccountConfirmedPipeMsg _objPipeMsg;
    #region Protected Methods

    public AccountConfirmedPipeMsgHandler(BasePipeMsg pPipeMsg) : base(pPipeMsg)
    {
    }

    protected override void ProcessMessage()
    {
      try
      {
        // The cast throws if this handler was built with another message type; the catch below
        // reports that failure.
        _objPipeMsg = (AccountConfirmedPipeMsg)PipeMsg;
        Account objAccount = AccountFactory.getByServerUserName(_objPipeMsg.AccountName);
        if (objAccount != null)
        {
          objAccount.Confirmed = true;
          // Update runs only for an account found by server user name; nothing is saved otherwise.
          AccountFactory.Update(objAccount);
        }
        else
        {
          Singleton<ErrorReportManager>.Instance.Report(LogCode.PipeMsgFailed, "Tried to confirm an account which is not imported in this dashboard.");
        }
        
      }
      catch (Exception ex)
      {
        Singleton<ErrorReportManager>.Instance.Report(LogCode.PipeMsgHandlerDashboardAccountConfirmedError, "Error while running the AccountConfirmedPipeMsgHandler.", ex);
      }
    }

    #endregion Protected Methods
    #region Private Properties

    private IAccountFactory AccountFactory
    {
      get
      {
        return Business.AccountFactory.getInstance();
      }
    }

    #endregion Private Properties
  }
}
