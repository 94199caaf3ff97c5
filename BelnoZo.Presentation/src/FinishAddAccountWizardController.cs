/*
 * Runs the last page of the add-account wizard. On load, it sets the getting-started option from
 * the account status and the number of accounts, and decides whether the marketing questions are
 * shown. The close button, escape and a user-initiated window close all lead to HandleUserClose.
 * HandleUserClose sends any answered marketing questions asynchronously, or moves straight to the
 * next step. The pipe-task response handler logs any failure and then calls goToNextStep, so the
 * wizard moves on whether or not the send succeeded.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Business;
using BelnoZo.Business.Pipe.PipeTasks;
using BelnoZo.Business.Pipe.PipeMsgs.Response;
using BelnoZo.Business.Pipe;
using Utilities.ErrorReporting;
using Utilities;

namespace BelnoZo.Presentation
{
    public class FinishAddAccountWizardController : BaseController<IFinishAddAccountWizard, FinishAddAccountWizardFormInfo>
    {
        #region Constructors
        public FinishAddAccountWizardController(IFinishAddAccountWizard pGuiInterface) : base(pGuiInterface)
        {
        }
        public FinishAddAccountWizardController(IFinishAddAccountWizard pGuiInterface, FinishAddAccountWizardFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
        {
        }
        #endregion

        #region BaseController Implementation
        protected override void initialise()
        {
            _GuiInterface.escapePressed += new genericEventHandler(_GuiInterface_escapePressed);
            _GuiInterface.closeClicked +=new ClickEventHandler(_GuiInterface_closeClicked);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
            _GuiInterface.closedWithReason += new genericEventHandler<CloseReason>(_GuiInterface_closedWithReason);
            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
        }
        #endregion

        #region User Events
        private void _GuiInterface_load()
        {
            this._GuiInterface.SetAccountStatus(this._FormInfo.AccountStatus);
            this._GuiInterface.SetShowMarketingQuestions(Settings.EnableMarketingQuestions);

            // AddBlockedUntilRePair with more than one account leaves the option enabled but
            // unchecked. With one account or none, it forces the option on and disables it.
            if (this._FormInfo.AccountStatus == GUIAccountStatus.AddBlockedUntilRePair)
            {
                if (this.AccountFactory.GetAll().Count > 1)
                {
                    this._GuiInterface.SetShowGettingStartedEnabled(true);
                    this._GuiInterface.SetShowGettingStarted(false);
                }
                else
                {
                    this._GuiInterface.SetShowGettingStartedEnabled(false);
                    this._GuiInterface.SetShowGettingStarted(true);
                }
            }
            else if (_FormInfo.AccountStatus == GUIAccountStatus.NewDevice)
            {
                // NewDevice forces the option on and disables it. Any other status leaves it
                // enabled and checked.
                this._GuiInterface.SetShowGettingStartedEnabled(false);
                this._GuiInterface.SetShowGettingStarted(true);
            }
            else
            {
                this._GuiInterface.SetShowGettingStartedEnabled(true);
                this._GuiInterface.SetShowGettingStarted(true);
            }
            /* Do not show marketing questions when a device was successfully switched*/
            if (this._FormInfo.AccountStatus == GUIAccountStatus.DeviceSwitchReceiveSuccess)
            {
                this._GuiInterface.SetShowMarketingQuestions(false);
            }
        }
        /// <summary>
        /// Detaches every handler attached in initialise so that the closed form no longer calls
        /// into this controller.
        /// </summary>
        private void _GuiInterface_closed(IForm sender)
        {
            _GuiInterface.escapePressed -= new genericEventHandler(_GuiInterface_escapePressed);
            _GuiInterface.closeClicked -= new ClickEventHandler(_GuiInterface_closeClicked);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
            _GuiInterface.closedWithReason -= new genericEventHandler<CloseReason>(_GuiInterface_closedWithReason);
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
        }
        private void _GuiInterface_closedWithReason(CloseReason pValue)
        {
            // Only a user-initiated close submits the answers and navigates. Any other close
            // reason does neither.
            if (pValue == CloseReason.UserClosing)
            {
                this.HandleUserClose();
            }
        }
        void _GuiInterface_escapePressed()
        {
            this.HandleUserClose();
        }
        void _GuiInterface_closeClicked()
        {
            this.HandleUserClose();
        }
        #endregion

        #region IPipeTaskListener handling
        /// <summary>
        /// The handler detaches itself from the task first, so each task reports to this controller
        /// once.
        /// </summary>
        void objPipeTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<DefaultPipeMsgResponse> e)
        {
            (sender as SendMarketingQuestionsPipeTask).OnPipeMsgHandled -= new BasePipeTask<DefaultPipeMsgResponse>.PipeMsgHandledEventHandler(this.objPipeTask_OnPipeMsgHandled);
            // A failed send is reported with its response code and description but does not stop
            // the wizard.
            if (!e.Response.Success)
            {
                ErrorReporter.report(LogCode.LetItThrow,
                                     String.Format("Error while sending marketing questions.{0}Response Code: {1}{0}Description: {2}",
                                                   Environment.NewLine, e.Response.Code, e.Response.Description), false);
            }
            this.goToNextStep();
        }
        #endregion

        #region Submit and Go to next step

        private void HandleUserClose()
        {
            // Submission is skipped in the same two cases where load hides or disables the
            // questions: the feature is off, or the device switch succeeded.
            if (Settings.EnableMarketingQuestions && this._FormInfo.AccountStatus != GUIAccountStatus.DeviceSwitchReceiveSuccess)
            {
                String objIndustry = this._GuiInterface.getIndustry();
                GUIBusinessUser objBusinessUser = this._GuiInterface.getUserType();
                GUIBusinessSize objBusinessSize = this._GuiInterface.getBusinessSize();
                GUIWorkLocation objWorkLocation = this._GuiInterface.getWorkLocation();

                Dictionary<String, String> arrMarketingQuestions = new Dictionary<String, String>();

                // Only answered questions are added: a non-empty industry, or an enum other than
                // Unknown. For example, industry "Retail" with only the size chosen gives two
                // entries, which are sent. Four blank answers give an empty dictionary, and the
                // wizard moves straight on.
                if (!String.IsNullOrEmpty(objIndustry))
                {
                    arrMarketingQuestions.Add("Industry", objIndustry);
                }
                if (objBusinessUser != GUIBusinessUser.Unknown)
                {
                    arrMarketingQuestions.Add("PrimaryUse", objBusinessUser.ToString());
                }
                if (objBusinessSize != GUIBusinessSize.Unknown)
                {
                    arrMarketingQuestions.Add("BusinessSize", objBusinessSize.ToString());
                }
                if (objWorkLocation != GUIWorkLocation.Unknown)
                {
                    arrMarketingQuestions.Add("WorkLocation", objWorkLocation.ToString());
                }

                if (arrMarketingQuestions.Count > 0)
                {

                    SendMarketingQuestions(arrMarketingQuestions);
                }
                else
                {
                    this.goToNextStep();
                }
            }
            else
            {
                this.goToNextStep();
            }
        }
        /* This method attempts to send our marketing questions then goes to the next step*/
        protected virtual void SendMarketingQuestions(Dictionary<string, string> pMarketingQuestions)
        {
            // The sending message set here stays on screen until goToNextStep clears it after the
            // response.
            SendMarketingQuestionsPipeTask objPipeTask = new SendMarketingQuestionsPipeTask(this._FormInfo.Account, pMarketingQuestions);
            objPipeTask.OnPipeMsgHandled += new BasePipeTask<DefaultPipeMsgResponse>.PipeMsgHandledEventHandler(objPipeTask_OnPipeMsgHandled);
            this._GuiInterface.SetMessage(GUIMessageCode.SendingEnrollmentMessage);
            objPipeTask.SendAsync();
        }
        /*This method goes to the next step after the marketing questions have been sent and errors have been handled*/
        protected virtual void goToNextStep()
        {
            this._GuiInterface.ClearMessage();
            // With more than one account, or with theft-guard sign-up disabled, the dashboard
            // opens, after the guide URL if the option is checked. Otherwise the theft-guard
            // settings form opens and receives the option's value, the account email and true.
            if ((this.AccountFactory.GetAll().Count > 1) || (!Settings.EnableSignUpTheftguard))
            {
                if (this._GuiInterface.GetShowGettingStarted())
                {
                    Browser.go(Settings.GettingStartedGuideUrl);
                }
                GUIManager.show(new DashboardFormInfo());
            }
            else
            {
                GUIManager.show(new TheftGuardSettingsFormInfo(this._GuiInterface.GetShowGettingStarted(),this._FormInfo.Account.Email, true));
            }
            // This form closes after the next form has been shown.
            this._GuiInterface.Close();
        }
        #endregion
    }
}
