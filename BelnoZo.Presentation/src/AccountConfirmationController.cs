using System;

using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.API.ApiResponses;
using BelnoZo.Exceptions;
using BelnoZo.Presentation.Interfaces;
using Utilities;

namespace BelnoZo.Presentation
{
  /// <summary>
  /// AccountConfirmationController - Composite Presenter 
  /// </summary>
  public class AccountConfirmationController : BaseController<IAccountConfirmation, FormInfo.AccountConfirmationFormInfo>  // Composite Presenter
  {
    public AccountConfirmationController(IAccountConfirmation pGuiInterface) : base(pGuiInterface)
    {
    }

    public AccountConfirmationController(IAccountConfirmation pGuiInterface, FormInfo.AccountConfirmationFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
    {
    }
    /// <summary>
    /// This is virtual so a test or subclass can supply another IAccountTask in place of the shared
    /// instance.
    /// </summary>
    protected virtual IAccountTask AccountTask => BelnoZo.Presentation.AccountTask.getInstance();

    #region Controller methods.

    /// <summary>
    /// Initialise the Controller, subscribe to events and trigger initialisation of the View.
    /// </summary>
    protected override void initialise()
    {
      this._GuiInterface.closedWithReason += new genericEventHandler<CloseReason>(_GuiInterface_closedWithReason);
      this._GuiInterface.escapePressed += new genericEventHandler(_GuiInterface_escapePressed);

      // respond to user clicking on the resend confirmation email button
      this._GuiInterface.resendConfirmationClicked += new ClickEventHandler(btnResendConfirmation_Click);

      // respond to user clicking on the help link
      this._GuiInterface.helpLinkClicked += new ClickEventHandler(_GuiInterface_helpLinkClicked);

      // respond to user clicking on the continue button
      this._GuiInterface.continueClicked += new ClickEventHandler(btnContinue_Click);

      this._GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
      this._GuiInterface.load += new LoadEventHandler(_GuiInterface_load);


    }

    private void _GuiInterface_load()
    {
      // DaysLeft comes from the form info it was opened with and is shown once, when the view
      // loads.
      _GuiInterface.SetDaysLeft(MyFormInfo.DaysLeft);
    }

    /// <summary>
    /// Unsubscribe from any events. This method gets called when the Form gets closed.
    /// </summary>
    /// <param name="sender"></param>
    private void _GuiInterface_closed(IForm sender)
    {
      this._GuiInterface.escapePressed -= new genericEventHandler(this._GuiInterface_escapePressed);
      this._GuiInterface.closedWithReason -= new genericEventHandler<CloseReason>(_GuiInterface_closedWithReason);

      // stop responding to user clicking on the resend confirmation email button
      this._GuiInterface.resendConfirmationClicked -= new ClickEventHandler(btnResendConfirmation_Click);

      // stop responding to user clicking on the help link
      this._GuiInterface.helpLinkClicked -= new ClickEventHandler(this._GuiInterface_helpLinkClicked);

      // stop responding to user clicking on the continue button
      this._GuiInterface.continueClicked -= new ClickEventHandler(btnContinue_Click);

      this._GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
      this._GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
      AccountTask.AccountLoggedOnEvent -= AccountTask_AccountLogedOnEvent;
    }

    /// <summary>
    /// Handle Esc key
    /// </summary>
    private void _GuiInterface_escapePressed()
    {
      _GuiInterface_closedWithReason(CloseReason.Close);
    }

    /// <summary>
    /// Handle close with reason 
    /// </summary>
    /// <param name="pValue"></param>
    private void _GuiInterface_closedWithReason(CloseReason pValue)
    {
      //if ESC key was pressed
      if (pValue == CloseReason.Close)
      {
        // Only an account marked logged on is reset and sent back to the logon form; in any other
        // state closing does nothing more.
        if (this.MyFormInfo.Account.LogonStatus == LogonStatus.LoggedOn)
        {
          this.MyFormInfo.Account.LogonStatus = LogonStatus.Unknown;
          this.openLogon();
        }
      }
    }

    //handle click on help link
    private void _GuiInterface_helpLinkClicked()
    {
      BrowseTo(Settings.ConfirmEmailAddressFAQUrl);
    }

    #endregion

    #region private methods

    //handle clicking on resend confirmation email button
    private void btnResendConfirmation_Click()
    {
      //notify user
      _GuiInterface.SetMessage(GUIMessageCode.ResendingConfirmationEmail, GUIKnightRiderType.None);
      // Resend stays disabled until the response arrives, so repeated clicks cannot queue more
      // emails; it is enabled again only on failure.
      _GuiInterface.SetAllowResendConfirmation(false);

      //send resend confirmation email task
      IApiTask<ResendConfirmationEmailApiResponse> objApiTask = ApiTaskFactory.getInstance().CreateResendConfirmationEmailApiTask(this.MyFormInfo.Account.Email);
      objApiTask.OnApiMsgHandled += objApiTask_OnApiMsgHandled;
      objApiTask.sendAsync();
    }

    /// <summary>
    /// This method gets called after a task has been completed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void objApiTask_OnApiMsgHandled(Object sender, ApiMsgHandledEventArgs<ResendConfirmationEmailApiResponse> e)
    {
      IApiTask<ResendConfirmationEmailApiResponse> objApiTask = sender as IApiTask<ResendConfirmationEmailApiResponse>;
      // The handler removes itself so the finished task no longer holds this controller.
      if (objApiTask != null) objApiTask.OnApiMsgHandled -= objApiTask_OnApiMsgHandled;
      if (e.Response.Success)
      {
        _GuiInterface.SetMessage(GUIMessageCode.ConfirmationEmailSent, GUIKnightRiderType.Green);
      }
      else
      {
        // The response status is cast straight to a GUIMessageCode, so the two must use the same
        // numbers.
        _GuiInterface.SetMessage((GUIMessageCode)e.Response.Status, GUIKnightRiderType.Red, String.Format("An error occurred while sending confirmation email. Please try again, or contact {0} Support.", Branding.BrandSettings.AppDisplayName));
        _GuiInterface.SetAllowResendConfirmation(true);
      }
    }

    //handle clicking on continue button
    private void btnContinue_Click()
    {
      _GuiInterface.SetMessage(GUIMessageCode.Connecting, GUIKnightRiderType.None);
      // The handler is removed before it is added, so repeated clicks keep only one; it is removed
      // again on logon or when the form closes.
      AccountTask.AccountLoggedOnEvent -= AccountTask_AccountLogedOnEvent;
      AccountTask.AccountLoggedOnEvent += AccountTask_AccountLogedOnEvent;
      AccountTask.logonAccount(MyFormInfo.Account);
    }

    private void AccountTask_AccountLogedOnEvent(string accountEmail)
    {
      AccountTask.AccountLoggedOnEvent -= AccountTask_AccountLogedOnEvent;
      // The next window opens before this one closes, so the application never has zero forms open
      // in between.
      AccountTask.openNextWindow(accountEmail, false);
      _GuiInterface.ClearMessage();
      _GuiInterface.Close();
    }


    /// <summary>
    /// openLogon opens the logon form
    /// </summary>
    protected virtual void openLogon()
    {
      GUIManager.show(new FormInfo.LogonFormInfo());
    }
  }
  #endregion
}
