using System;

using BelnoZo.Presentation.Interfaces;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.API.ApiResponses;
using BelnoZo.Exceptions;

namespace BelnoZo.Presentation
{
  /// <summary>
  /// AccountExpiredController - Composite Presenter for the AccountExpired form.
  /// </summary>
  public class AccountExpiredController : BaseController<IAccountExpired, FormInfo.AccountExpiredFormInfo>  // Composite Presenter
  {
    #region Variables

    /// <summary>
    /// By default, closing this form exits the whole application; load turns this off when other
    /// accounts are active.
    /// </summary>
    private bool _blnExitApp = true;

    #endregion

    public AccountExpiredController(IAccountExpired pGuiInterface) : base(pGuiInterface)
    {
    }

    public AccountExpiredController(IAccountExpired pGuiInterface, FormInfo.AccountExpiredFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
    {
    }

    /// <summary>
    /// Initialise the Controller, subscribe to events and trigger initialisation of the View.
    /// </summary>
    protected override void initialise()
    {
      this._GuiInterface.escapePressed += new genericEventHandler(_GuiInterface_escapePressed);
      this._GuiInterface.closedWithReason += new genericEventHandler<CloseReason>(_GuiInterface_closedWithReason);

      this._GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
      this._GuiInterface.resendConfirmationEmail += new ClickEventHandler(btnResendEmail_Click);

      this._GuiInterface.closed += new ClosedEventHandler(this.GuiInterface_closed);
      this._GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
    }

    private void _GuiInterface_load()
    {
      _GuiInterface.SetEmailAddress(MyFormInfo.Account.Email);

      // Accounts still logging on count too, so an account partway through logon keeps the
      // application open.
      if (AccountFactory.getLoggedOnAccounts().Count + AccountFactory.getLoggingOnAccounts().Count > 0)
      {
        //opened because at least a second account is losgged on
        _blnExitApp = false;
      }

    }

    private void _GuiInterface_escapePressed()
    {
      //handle ESC key
      this._GuiInterface_closedWithReason(CloseReason.Close);
    }

    private void _GuiInterface_closedWithReason(CloseReason pValue)
    {
      //if ESC key was pressed
      if (pValue == CloseReason.Close)
      {
        // Closing with Esc only resets the logon status here; unlike the confirmation form, it
        // does not open the logon form.
        if (this.MyFormInfo.Account.LogonStatus == LogonStatus.LoggedOn)
        {
          this.MyFormInfo.Account.LogonStatus = LogonStatus.Unknown;
        }
      }
    }

    /// <summary>
    /// Unsubscribe from any events. This method gets called when the Form gets closed.
    /// </summary>
    /// <param name="sender"></param>
    private void GuiInterface_closed(IForm sender)
    {
      this._GuiInterface.escapePressed -= new genericEventHandler(this._GuiInterface_escapePressed);
      this._GuiInterface.closedWithReason -= new genericEventHandler<CloseReason>(_GuiInterface_closedWithReason);

      this._GuiInterface.cancelClicked -= new ClickEventHandler(this.btnCancel_Click);
      this._GuiInterface.resendConfirmationEmail -= new ClickEventHandler(this.btnResendEmail_Click);

      this._GuiInterface.closed -= new ClosedEventHandler(this.GuiInterface_closed);

      // The exit runs last, after all handlers are removed; it is skipped when other accounts were
      // logged on or logging on at load time.
      if (_blnExitApp) GUIManager.exit(false);
    }

    /// <summary>
    /// This method gets called when the user clicks the cancel button.
    /// </summary>
    private void btnCancel_Click()
    {
      _GuiInterface.Close();
    }

    /// <summary>
    /// This method gets called when the user clicks the resend conformation email button.
    /// </summary>
    private void btnResendEmail_Click()
    {
      //notify user
      _GuiInterface.SetMessage(GUIMessageCode.ResendingConfirmationEmail, GUIKnightRiderType.None);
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
      if (objApiTask != null) objApiTask.OnApiMsgHandled -= objApiTask_OnApiMsgHandled;
      if (e.Response.Success)
      {
        _GuiInterface.SetMessage(GUIMessageCode.ConfirmationEmailSent, GUIKnightRiderType.Green);
      }
      else
      {
        // The failure text names the support contact directly here, while the confirmation form
        // takes the name from branding.
        _GuiInterface.SetMessage((GUIMessageCode)e.Response.Status, GUIKnightRiderType.Red, "An error occurred while sending confirmation email. Please try again, or contact DorneVio Support.");
        _GuiInterface.SetAllowResendConfirmation(true);
      }
    }
  }
}
