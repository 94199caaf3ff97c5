/*
 * Runs the wizard step where the user picks a team and/or personal fileserver workspace, with
 * labels and drive letters, and then creates the account. Handlers are attached to the view in
 * initialise and detached when the view closes. Each label edit is trimmed and checked locally and
 * against the other label, then debounced by a one-second one-shot timer before an async
 * availability request; its response sets a per-workspace valid flag. SetValidation folds those
 * flags, the checkboxes, drive letter format on the appliance platform and the Kerberos override
 * into the form's valid state. Continue builds a label-to-type map kept in a field, and the create
 * response later reads that map to pick each returned workspace's drive letter.
 */
using BelnoZo.Business;
using BelnoZo.Business.Pipe.PipeTasks;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using System;
using System.Collections.Generic;
using System.Timers;
using Utilities;
using Utilities.ErrorReporting;

namespace BelnoZo.Presentation
{
    public class AddAccountWizardCreateWorkspaceController : BaseController<IAddAccountWizardCreateWorkspace, AddAccountWizardCreateWorkspaceFormInfo>
    {
        /// <summary>
        /// Debounce timers, one per label. Each edit disposes the pending timer and starts a new
        /// one, so only the last edit in a burst sends a request.
        /// </summary>
        private Timer _tmrTeamFileserverLabel;
        private Timer _tmrPersonalFileserverLabel;

        /// <summary>
        /// Set true only by a successful availability response whose label still matches the view.
        /// They are reset to false on every edit and on any error response, and are read by
        /// SetValidation and Continue.
        /// </summary>
        private bool _blnTeamFileserverLabelValid;
        private bool _blnPersonalFileserverLabelValid;

        /// <summary>
        /// Maps each requested workspace label to its type. It is rebuilt at the start of every
        /// Continue click and read later by the create response handler to choose each workspace's
        /// drive letter, so it must still hold the labels that were sent.
        /// </summary>
        private Dictionary<string, WorkspaceType> dicWorkspaces;

        public AddAccountWizardCreateWorkspaceController(IAddAccountWizardCreateWorkspace pGuiInterface) : base(pGuiInterface) { }
        public AddAccountWizardCreateWorkspaceController(IAddAccountWizardCreateWorkspace pGuiInterface, AddAccountWizardCreateWorkspaceFormInfo pFormInfo) : base(pGuiInterface, pFormInfo) { }

        /// <summary>
        /// Both flags start false, so the form stays invalid until an availability response
        /// confirms a label, unless Kerberos authentication overrides it in SetValidation.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.escapePressed += new genericEventHandler(_GuiInterface_escapePressed);
            _GuiInterface.closedWithReason += new genericEventHandler<CloseReason>(_GuiInterface_closedWithReason);
            _GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.moreInfoClicked += new ClickEventHandler(GuiInterface_moreInfoClicked);
            _GuiInterface.continueClicked += new ClickEventHandler(GuiInterface_continueClicked);
            _GuiInterface.cancelClicked += new ClickEventHandler(GuiInterface_cancelClicked);
            _GuiInterface.teamFileserverLabelChanged += new genericEventHandler<string>(_GuiInterface_teamFileserverLabelChanged);
            _GuiInterface.personalFileserverLabelChanged += new genericEventHandler<string>(_GuiInterface_personalFileserverLabelChanged);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
            _GuiInterface.validatePersonalFileserver += new ChangedEventHandler(_GuiInterface_validatePersonalFileserver);
            _GuiInterface.validateTeamFileserver += new ChangedEventHandler(_GuiInterface_validateTeamFileserver);

            _blnPersonalFileserverLabelValid = false;
            _blnTeamFileserverLabelValid = false;
        }

        /// <summary>
        /// If no drive letters are free, a warning is shown but loading still goes on. Team starts
        /// checked and personal unchecked, so the SetValidation call marks the form invalid because
        /// the team flag is still false, unless Kerberos is in use.
        /// </summary>
        void _GuiInterface_load()
        {
            List<string> unusedDriveLetters = LocalReplicaTask.getInstance().getUnusedDriveLetters();
            if (unusedDriveLetters.Count == 0)
                _GuiInterface.SetMessage(GUIMessageCode.APP_MAX_FILESERVERS_AVAILABLE, GUIKnightRiderType.Warning);

            _GuiInterface.SetUnusedDriveLetters(unusedDriveLetters);
            _GuiInterface.SetEnablePersonalFileserver(Settings.EnablePersonalFileserver);
            _GuiInterface.SetCreateTeamFileserver(true);
            _GuiInterface.SetCreatePersonalFileserver(false);
            SetValidation();
        }

        /// <summary>
        /// Detaching with a freshly built delegate works because delegate equality compares the
        /// target and the method. This removes every subscription made in initialise.
        /// </summary>
        void _GuiInterface_closed(IForm sender)
        {
            _GuiInterface.escapePressed -= new genericEventHandler(_GuiInterface_escapePressed);
            _GuiInterface.closedWithReason -= new genericEventHandler<CloseReason>(_GuiInterface_closedWithReason);
            _GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
            _GuiInterface.moreInfoClicked -= new ClickEventHandler(GuiInterface_moreInfoClicked);
            _GuiInterface.continueClicked -= new ClickEventHandler(GuiInterface_continueClicked);
            _GuiInterface.cancelClicked -= new ClickEventHandler(GuiInterface_cancelClicked);
            _GuiInterface.teamFileserverLabelChanged -= new genericEventHandler<string>(_GuiInterface_teamFileserverLabelChanged);
            _GuiInterface.personalFileserverLabelChanged -= new genericEventHandler<string>(_GuiInterface_personalFileserverLabelChanged);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
            _GuiInterface.validatePersonalFileserver -= new ChangedEventHandler(_GuiInterface_validatePersonalFileserver);
            _GuiInterface.validateTeamFileserver -= new ChangedEventHandler(_GuiInterface_validateTeamFileserver);
        }

        /// <summary>
        /// Only a BACK close reopens the previous wizard step; any other reason does nothing here.
        /// </summary>
        void _GuiInterface_closedWithReason(CloseReason pValue)
        {
            if (pValue == CloseReason.BACK)
                OpenAddAccountWizard();
        }

        void _GuiInterface_escapePressed()
        {
            OpenAddAccountWizard();
        }

        void GuiInterface_moreInfoClicked()
        {
            BrowseTo(Settings.ProductURL);
        }

        /// <summary>
        /// Cancel returns to the previous wizard step instead of ending the wizard, then closes
        /// this view.
        /// </summary>
        void GuiInterface_cancelClicked()
        {
            OpenAddAccountWizard();
            _GuiInterface.Close();
        }

        /// <summary>
        /// When the team box is checked, the label handler is rerun with the current label: this
        /// clears the flag and restarts the debounce. When the box is unchecked, only the form
        /// state is recomputed, because SetValidation ignores the flag of an unchecked workspace.
        /// </summary>
        void _GuiInterface_validateTeamFileserver()
        {
            if (_GuiInterface.GetCreateTeamFileserver())
            {
                // Force revalidation if the field is checked
                _GuiInterface_teamFileserverLabelChanged(_GuiInterface.GetTeamFileserverLabel());
            }

            SetValidation();
        }

        /// <summary>
        /// Mirrors the team version for the personal workspace: rerun the label handler when
        /// checked, then recompute the form state either way.
        /// </summary>
        void _GuiInterface_validatePersonalFileserver()
        {
            if (_GuiInterface.GetCreatePersonalFileserver())
            {
                // Force revalidation if the field is checked
                _GuiInterface_personalFileserverLabelChanged(_GuiInterface.GetPersonalFileserverLabel());
            }

            SetValidation();
        }

        void GuiInterface_continueClicked()
        {
            // The spinner is shown first. Each failed check below returns early, and its message
            // replaces the spinner.
            _GuiInterface.SetMessage(GUIMessageCode.COMMON_PLEASEWAIT, GUIKnightRiderType.Spinner);

            var teamFileserverChecked = _GuiInterface.GetCreateTeamFileserver();
            // The personal workspace counts only when the setting enables it. For example, with
            // the setting off and the box ticked, no personal entry is added.
            var personalFileserverChecked = Settings.EnablePersonalFileserver && _GuiInterface.GetCreatePersonalFileserver();

            // A new map is made on every click, so a click that fails a check leaves an empty or
            // partial map in the field.
            dicWorkspaces = new Dictionary<string, WorkspaceType>();

            // Personal workspace checked
            if (personalFileserverChecked)
            {
                if (!_blnPersonalFileserverLabelValid)
                {
                    _GuiInterface.SetMessage(LogCode.APP_CREATE_ACCOUNT_INVALID_FILESERVER_NAME, GUIKnightRiderType.Secure);
                    return;
                }

                // Drive letter format is enforced only on the appliance platform; elsewhere the
                // chosen letter is not checked here.
                if (CurrentEnvironment.Platform == OSPlatform.APPLIANCE && !Drive.ValidFormat(_GuiInterface.GetPersonalFileserverDriveLetter()))
                {
                    _GuiInterface.SetMessage(LogCode.APP_INVALID_DRIVE_LABEL, GUIKnightRiderType.Secure);
                    return;
                }

                // Personal is added before team. The key is the untrimmed label as the view holds
                // it, which is the same value the availability request sent.
                dicWorkspaces.Add(_GuiInterface.GetPersonalFileserverLabel(), WorkspaceType.PERSONAL);
            }

            // Team workspace checked
            if (teamFileserverChecked)
            {
                if (!_blnTeamFileserverLabelValid)
                {
                    _GuiInterface.SetMessage(LogCode.APP_CREATE_ACCOUNT_INVALID_FILESERVER_NAME, GUIKnightRiderType.Secure);
                    return;
                }

                if (CurrentEnvironment.Platform == OSPlatform.APPLIANCE && !Drive.ValidFormat(_GuiInterface.GetTeamFileserverDriveLetter()))
                {
                    _GuiInterface.SetMessage(LogCode.APP_INVALID_DRIVE_LABEL, GUIKnightRiderType.Secure);
                    return;
                }

                dicWorkspaces.Add(_GuiInterface.GetTeamFileserverLabel(), WorkspaceType.TEAM);
            }

            // Kerberos allows an empty map. For example, with both boxes unchecked under Kerberos,
            // the account is still created with no workspaces; otherwise at least one workspace is
            // required.
            if (dicWorkspaces.Count > 0 || Settings.AuthenticationType == AuthenticationType.KERBEROS)
            {
                //Continue executing
                CreateNewAccountAndWorkspaces(dicWorkspaces);
            }
            else
            {
                _GuiInterface.SetMessage(LogCode.APP_TEAM_OR_PERSONAL_FILESERVER_REQUIRED, GUIKnightRiderType.Secure);
            }
        }

        /// <summary>
        /// The flag is cleared and the form state recomputed before anything else, so the form is
        /// invalid while a check is pending. A label that passes the local rules but matches the
        /// team label, compared trimmed and case-insensitively with both boxes checked, is marked
        /// INVALID and sends no request.
        /// </summary>
        void _GuiInterface_personalFileserverLabelChanged(string pValue)
        {
            pValue = pValue.Trim();

            _blnPersonalFileserverLabelValid = false;
            SetValidation();

            // Disposing stops the pending timer, so the earlier edit never sends a request. For
            // example, typing "abc" quickly disposes the timers for "a" and "ab", and one request
            // goes out 1000 ms after "c".
            if (_tmrPersonalFileserverLabel != null)
                _tmrPersonalFileserverLabel.Dispose();

            if (WorkspaceLabelValidator.Validate(pValue))
            {
                if (_GuiInterface.GetCreatePersonalFileserver() &&
                    _GuiInterface.GetCreateTeamFileserver() &&
                    pValue.ToLower().Equals(_GuiInterface.GetTeamFileserverLabel().ToLower().Trim()))
                {
                    _GuiInterface.SetPersonalFileserverValidationStatus(GUIValidationStatus.INVALID);
                }
                else
                {
                    // AutoReset false makes the timer fire once. No SynchronizingObject is set, so
                    // Elapsed is raised on a thread-pool thread.
                    _tmrPersonalFileserverLabel = new Timer();
                    _tmrPersonalFileserverLabel.AutoReset = false;
                    _tmrPersonalFileserverLabel.Interval = 1000; // 1 second.
                    _tmrPersonalFileserverLabel.Elapsed += new ElapsedEventHandler(_tmrPersonalFileserverLabel_Elapsed);
                    _tmrPersonalFileserverLabel.Start();
                }
            }
            else if (String.IsNullOrEmpty(pValue))
            {
                // An empty label is shown as GOOD, but the flag stays false. If the box is
                // checked, the form therefore stays invalid.
                _GuiInterface.SetPersonalFileserverValidationStatus(GUIValidationStatus.GOOD);
            }
            else
            {
                _GuiInterface.SetPersonalFileserverValidationStatus(GUIValidationStatus.INVALID);
            }
        }

        /// <summary>
        /// Same flow as the personal handler, with the duplicate check made against the personal
        /// label.
        /// </summary>
        void _GuiInterface_teamFileserverLabelChanged(string pValue)
        {
            pValue = pValue.Trim();

            _blnTeamFileserverLabelValid = false;
            SetValidation();

            if (_tmrTeamFileserverLabel != null)
                _tmrTeamFileserverLabel.Dispose();

            if (WorkspaceLabelValidator.Validate(pValue))
            {
                if (_GuiInterface.GetCreatePersonalFileserver() &&
                    _GuiInterface.GetCreateTeamFileserver() &&
                    pValue.ToLower().Equals(_GuiInterface.GetPersonalFileserverLabel().ToLower().Trim()))
                {
                    _GuiInterface.SetTeamFileserverValidationStatus(GUIValidationStatus.INVALID);
                }
                else
                {
                    _tmrTeamFileserverLabel = new Timer();
                    _tmrTeamFileserverLabel.AutoReset = false;
                    _tmrTeamFileserverLabel.Interval = 1000; // 1 second.
                    _tmrTeamFileserverLabel.Elapsed += new ElapsedEventHandler(_tmrTeamFileserverLabel_Elapsed);
                    _tmrTeamFileserverLabel.Start();
                }
            }
            else if (String.IsNullOrEmpty(pValue))
            {
                _GuiInterface.SetTeamFileserverValidationStatus(GUIValidationStatus.GOOD);
            }
            else
            {
                _GuiInterface.SetTeamFileserverValidationStatus(GUIValidationStatus.INVALID);
            }
        }

        /// <summary>
        /// Sends the account details from the earlier wizard step, the machine name and the label
        /// map in one async request. The result arrives in the create response handler below.
        /// </summary>
        private void CreateNewAccountAndWorkspaces(Dictionary<string, WorkspaceType> dicWorkspaces)
        {
            _GuiInterface.SetMessage(GUIMessageCode.COMMON_PLEASEWAIT, GUIKnightRiderType.Spinner);

            CreateNewAccountAndWorkspacePipeTask objCreateNewAccountAndWorkspacePipeTask = new CreateNewAccountAndWorkspacePipeTask(
                _FormInfo.EmailAddress,
                _FormInfo.Password,
                Environment.MachineName,
                _FormInfo.FirstName,
                _FormInfo.LastName,
                _FormInfo.Phone,
                dicWorkspaces);

            objCreateNewAccountAndWorkspacePipeTask.OnPipeMsgHandled += _objCreateNewAccountAndWorkspacePipeTask_OnPipeMsgHandled;
            objCreateNewAccountAndWorkspacePipeTask.SendAsync();
        }

        /// <summary>
        /// Reads the label from the view when the timer fires, not the value passed to the change
        /// handler, so the request uses the untrimmed current text. The handler then detaches
        /// itself from the one-shot timer.
        /// </summary>
        void _tmrTeamFileserverLabel_Elapsed(object sender, ElapsedEventArgs e)
        {
            _GuiInterface.SetTeamFileserverValidationStatus(GUIValidationStatus.PROCESSING);

            WorkspaceAvailablePipeTask objTeamFileserverWorkspaceAvailablePipeTask = new WorkspaceAvailablePipeTask(_GuiInterface.GetTeamFileserverLabel());
            objTeamFileserverWorkspaceAvailablePipeTask.OnPipeMsgHandled += _objTeamFileserverWorkspaceAvailablePipeTask_OnPipeMsgHandled;
            objTeamFileserverWorkspaceAvailablePipeTask.SendAsync();
            _tmrTeamFileserverLabel.Elapsed -= new System.Timers.ElapsedEventHandler(_tmrTeamFileserverLabel_Elapsed);
        }

        /// <summary>
        /// Personal counterpart of the team timer handler: mark PROCESSING, send the availability
        /// request for the current label, then detach.
        /// </summary>
        void _tmrPersonalFileserverLabel_Elapsed(object sender, ElapsedEventArgs e)
        {
            _GuiInterface.SetPersonalFileserverValidationStatus(GUIValidationStatus.PROCESSING);

            WorkspaceAvailablePipeTask objPersonalFileserverWorkspaceAvailablePipeTask = new WorkspaceAvailablePipeTask(_GuiInterface.GetPersonalFileserverLabel());
            objPersonalFileserverWorkspaceAvailablePipeTask.OnPipeMsgHandled += _objPersonalFileserverWorkspaceAvailablePipeTask_OnPipeMsgHandled;
            objPersonalFileserverWorkspaceAvailablePipeTask.SendAsync();
            _tmrPersonalFileserverLabel.Elapsed -= new System.Timers.ElapsedEventHandler(_tmrPersonalFileserverLabel_Elapsed);
        }

        /// <summary>
        /// Detaches itself so this task instance stops calling back. A response with an empty label
        /// is treated as a server error. A label that no longer matches the view means the user
        /// edited it after sending, so the flag stays false and the newer pending request decides.
        /// Failure paths skip SetValidation because the edit that started the request already
        /// recomputed the form as invalid.
        /// </summary>
        void _objPersonalFileserverWorkspaceAvailablePipeTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<Business.Pipe.PipeMsgs.Response.WorkspaceAvailablePipeMsgResponse> e)
        {
            ((WorkspaceAvailablePipeTask)sender).OnPipeMsgHandled -= _objPersonalFileserverWorkspaceAvailablePipeTask_OnPipeMsgHandled;

            // Check for Server Error
            if (String.IsNullOrEmpty(e.Response.Label))
            {
                _GuiInterface.SetMessage(e.Response.Code, GUIKnightRiderType.Secure, e.Response.Description);
                _GuiInterface.SetPersonalFileserverValidationStatus(GUIValidationStatus.INVALID);
                _blnPersonalFileserverLabelValid = false;
                return;
            }

            // Check to make sure result label matches the current one entered
            if (e.Response.Label != _GuiInterface.GetPersonalFileserverLabel())
            {
                // Ignore later enterd requests
                _blnPersonalFileserverLabelValid = false;
            }
            else
            {
                // Validate result
                if (e.Response.Success)
                {
                    _GuiInterface.ClearMessage();
                    _blnPersonalFileserverLabelValid = true;
                    _GuiInterface.SetPersonalFileserverValidationStatus(GUIValidationStatus.VALID); // Valid Workspace
                    SetValidation();
                }
                else
                {
                    _GuiInterface.SetMessage(e.Response.Code, GUIKnightRiderType.Secure, e.Response.Description);
                    _GuiInterface.SetPersonalFileserverValidationStatus(GUIValidationStatus.INVALID);
                    _blnPersonalFileserverLabelValid = false;
                }
            }
        }

        /// <summary>
        /// Team counterpart of the personal availability handler, with the same order of checks:
        /// server error, stale label, then success or failure.
        /// </summary>
        void _objTeamFileserverWorkspaceAvailablePipeTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<Business.Pipe.PipeMsgs.Response.WorkspaceAvailablePipeMsgResponse> e)
        {
            ((WorkspaceAvailablePipeTask)sender).OnPipeMsgHandled -= _objTeamFileserverWorkspaceAvailablePipeTask_OnPipeMsgHandled;

            // Check for Server Error
            if (String.IsNullOrEmpty(e.Response.Label))
            {
                _GuiInterface.SetMessage(e.Response.Code, GUIKnightRiderType.Secure, e.Response.Description);
                _GuiInterface.SetTeamFileserverValidationStatus(GUIValidationStatus.INVALID);
                _blnTeamFileserverLabelValid = false;
                return;
            }

            // Check to make sure result label matches the current one entered
            if (e.Response.Label != _GuiInterface.GetTeamFileserverLabel())
            {
                // Ignore later enterd requests
                _blnTeamFileserverLabelValid = false;
            }
            else
            {
                // Validate result
                if (e.Response.Success)
                {
                    _GuiInterface.ClearMessage();
                    _blnTeamFileserverLabelValid = true;
                    _GuiInterface.SetTeamFileserverValidationStatus(GUIValidationStatus.VALID); // Valid Workspace
                    SetValidation();
                }
                else
                {
                    _GuiInterface.SetMessage(e.Response.Code, GUIKnightRiderType.Secure, e.Response.Description);
                    _GuiInterface.SetTeamFileserverValidationStatus(GUIValidationStatus.INVALID);
                    _blnTeamFileserverLabelValid = false;
                }
            }
        }

        /// <summary>
        /// On success the account is built from the XML body and the entered password, stored and
        /// logged on before any workspace is handled. Each returned Workspace node's label is then
        /// looked up in the map to choose the personal or team drive letter. A label missing from
        /// the map throws, and that exception lands in the catch. Any exception leaves the steps
        /// already done in place and shows an error.
        /// </summary>
        void _objCreateNewAccountAndWorkspacePipeTask_OnPipeMsgHandled(object sender, PipeMsgHandledEventArgs<Business.Pipe.PipeMsgs.Response.CreateNewAccountAndWorkspacePipeMsgResponse> e)
        {
            ((CreateNewAccountAndWorkspacePipeTask)sender).OnPipeMsgHandled -= _objCreateNewAccountAndWorkspacePipeTask_OnPipeMsgHandled;

            if (e.Response.Success)
            {
                try
                {
                    var xmlBody = e.Response.Body;

                    var newAccount = AccountFactory.createFromXml(xmlBody, _FormInfo.Password);

                    AccountFactory.Update(newAccount);
                    AccountTask.getInstance().logonAccount(newAccount);

                    var workspaces = xmlBody.SelectNodes("Workspaces/Workspace");
                    foreach (System.Xml.XmlNode workspaceXml in workspaces)
                    {
                        var workspaceDriveLetter = string.Empty;
                        var workspaceLabel = workspaceXml.SelectSingleNode("Label").InnerText;

                        // Any type other than PERSONAL gets the team drive letter.
                        if (dicWorkspaces[workspaceLabel] == WorkspaceType.PERSONAL)
                            workspaceDriveLetter = _GuiInterface.GetPersonalFileserverDriveLetter();
                        else
                            workspaceDriveLetter = _GuiInterface.GetTeamFileserverDriveLetter();

                        var workspace = WorkspaceTask.getInstance().CreateFromXml(workspaceXml, newAccount);

                        // Setup with the drive letter runs before Open for each workspace.
                        WorkspaceTask.getInstance().setup(workspace, workspaceDriveLetter);
                        WorkspaceTask.getInstance().Open(workspace);
                    }

                    _GuiInterface.ClearMessage();
                    // The finish step receives the new account and the account status carried from
                    // the earlier step; this view then closes.
                    GUIManager.show(new FinishAddAccountWizardFormInfo(newAccount, _FormInfo.AccountStatus));
                    _GuiInterface.Close();
                }
                catch (Exception ex)
                {
                    // Shows the error and reports the exception with the same log code.
                    _GuiInterface.SetMessage(LogCode.APP_CREATE_ACCOUNT_ERROR, GUIKnightRiderType.Secure);
                    ErrorReporter.report(LogCode.APP_CREATE_ACCOUNT_ERROR, "Failed to create new account and workspace.", ex);
                }
            }
            else
            {
                // The reporting call sits inside an empty catch, so a failure while reporting
                // still reaches the final message below. That final message replaces the one set
                // first.
                try
                {
                    _GuiInterface.SetMessage(LogCode.APP_CREATE_ACCOUNT_ERROR, GUIKnightRiderType.Secure);
                    ErrorReporter.report(LogCode.PIPE_RESPONSE_ERROR, String.Format("Error in create new account and fileserver{0}Response Code: {1}{0}Description: {2}", Environment.NewLine, e.Response.Code, e.Response.Description), false);
                }
                catch { } // Fail Silently so error is still shown.

                _GuiInterface.SetMessage(LogCode.PIPE_RESPONSE_ERROR, GUIKnightRiderType.Secure);
            }
        }

        /// <summary>
        /// Starts true, and any failing check clears it. For example: team checked with its flag
        /// true, personal unchecked, not on the appliance platform gives valid; both boxes
        /// unchecked gives invalid. Kerberos authentication sets it to valid regardless of the
        /// other checks.
        /// </summary>
        private void SetValidation()
        {
            bool blnIsValid = true;

            bool personalFileserverChecked = _GuiInterface.GetCreatePersonalFileserver();
            // Personal checks run only when the setting enables it. The both-unchecked test
            // further down uses the raw checkbox value.
            if (Settings.EnablePersonalFileserver && personalFileserverChecked)
            {
                if (!_blnPersonalFileserverLabelValid)
                {
                    blnIsValid = false;
                }

                if (CurrentEnvironment.Platform == OSPlatform.APPLIANCE && !Drive.ValidFormat(_GuiInterface.GetPersonalFileserverDriveLetter()))
                {
                    blnIsValid = false;
                }
            }
            bool teamFileserverChecked = _GuiInterface.GetCreateTeamFileserver();
            if (teamFileserverChecked)
            {
                if (!_blnTeamFileserverLabelValid)
                {
                    blnIsValid = false;
                }
                if (CurrentEnvironment.Platform == OSPlatform.APPLIANCE && !Drive.ValidFormat(_GuiInterface.GetTeamFileserverDriveLetter()))
                {
                    blnIsValid = false;
                }
            }

            if (!personalFileserverChecked && !teamFileserverChecked)
            {
                blnIsValid = false;
            }


            // Kerberos trumps all
            if (Settings.AuthenticationType == AuthenticationType.KERBEROS)
            {
                blnIsValid = true;
            }

            _GuiInterface.SetFormIsValid(blnIsValid);
        }

        /// <summary>
        /// Rebuilds the previous step's form info from this step's data. The Kerberos form gets no
        /// password; the other form receives the password in three arguments.
        /// </summary>
        private void OpenAddAccountWizard()
        {
            if (Settings.AuthenticationType == AuthenticationType.KERBEROS)
            {
                Show(new KerberosAddAccountWizardFormInfo(
                    _FormInfo.EmailAddress,
                    _FormInfo.FirstName,
                    _FormInfo.LastName,
                    _FormInfo.Phone,
                    _FormInfo.AccountStatus));
            }
            else
            {
                Show(new AddAccountWizardFormInfo(
                    _FormInfo.EmailAddress,
                    _FormInfo.Password,
                    _FormInfo.Password,
                    _FormInfo.Password,
                    _FormInfo.FirstName,
                    _FormInfo.LastName,
                    _FormInfo.AccountStatus));
            }
        }
    }
}
