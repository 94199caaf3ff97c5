/*
 * Holds the wizard step's state in fields and syncs it with the controls in both directions: the
 * Set methods store a value, then update the control if its outlet exists, and the Get methods
 * read the fields. Typing into either text field copies the text back and raises that fileserver's
 * label-changed event. Clicking a checkbox stores the create flag and raises one validate event.
 * The drive-letter getters look up the mount folder for the current label on each call, and each
 * button action only raises its click event when a handler is attached.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// The add-account wizard's step that creates a team and a personal fileserver. The values live in
	/// fields, which the controls update, so what is set before the nib is loaded is shown when it is.
	/// A fileserver's "drive letter" is the mount folder of its label, as in CreateWorkspaceController.
	/// </summary>
	public partial class AddAccountWizardCreateWorkspaceController : BaseWindowController, IAddAccountWizardCreateWorkspace
	{
		private string _strTeamLabel = string.Empty;
		private string _strPersonalLabel = string.Empty;
		private bool _blnCreateTeam;
		private bool _blnCreatePersonal;
		/// <summary>
		/// Starts true, so the personal checkbox and text field stay enabled until
		/// SetEnablePersonalFileserver(false) is called.
		/// </summary>
		private bool _blnEnablePersonal = true;
		private bool _blnFormIsValid;
		/// <summary>
		/// Both statuses start Neutral, and ShowValues replays whatever status was last stored.
		/// </summary>
		private GUIValidationStatus _objTeamStatus = GUIValidationStatus.Neutral;
		private GUIValidationStatus _objPersonalStatus = GUIValidationStatus.Neutral;

		// Called when created from unmanaged code
		public AddAccountWizardCreateWorkspaceController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public AddAccountWizardCreateWorkspaceController (NSCoder coder) : base (coder)
		{
		}

		public AddAccountWizardCreateWorkspaceController () : base ("AddAccountWizardCreateWorkspace")
		{
		}

		public override void AwakeFromNib ()
		{
			// ShowValues runs before the Changed handlers below are attached, so replaying the
			// stored labels does not pass through those handlers.
			ShowValues ();
			txtTeamFileserver.Changed += (sender, e) => {
				// The field is updated before the event is raised, so a subscriber calling
				// GetTeamFileserverLabel sees the new text.
				_strTeamLabel = txtTeamFileserver.StringValue;
				if (teamFileserverLabelChanged != null)
					teamFileserverLabelChanged (_strTeamLabel);
			};
			txtPersonalFileserver.Changed += (sender, e) => {
				_strPersonalLabel = txtPersonalFileserver.StringValue;
				if (personalFileserverLabelChanged != null)
					personalFileserverLabelChanged (_strPersonalLabel);
			};
			base.AwakeFromNib ();
		}

		public new AddAccountWizardCreateWorkspace Window {
			get { return (AddAccountWizardCreateWorkspace)base.Window; }
		}

		#region IAddAccountWizardCreateWorkspace
		public event ClickEventHandler moreInfoClicked;
		public event ClickEventHandler continueClicked;
		public event ClickEventHandler cancelClicked;
		public event ChangedEventHandler validateTeamFileserver;
		public event ChangedEventHandler validatePersonalFileserver;
		public event genericEventHandler<string> teamFileserverLabelChanged;
		public event genericEventHandler<string> personalFileserverLabelChanged;

		public string GetTeamFileserverLabel () { return _strTeamLabel; }
		public string GetPersonalFileserverLabel () { return _strPersonalLabel; }
		public bool GetCreateTeamFileserver () { return _blnCreateTeam; }
		public bool GetCreatePersonalFileserver () { return _blnCreatePersonal; }
		public void SetUnusedDriveLetters (List<string> pDriveLetters) { }
		/// <summary>
		/// Nothing is cached: the mount folder is looked up from the current label on every call,
		/// so it follows label edits.
		/// </summary>
		public string GetTeamFileserverDriveLetter () { return IO.Filesystem.Filesystem.Instance.GetMountDir (_strTeamLabel); }
		public string GetPersonalFileserverDriveLetter () { return IO.Filesystem.Filesystem.Instance.GetMountDir (_strPersonalLabel); }

		public void SetTeamFileserverLabel (string pLabel)
		{
			// A null label is stored as an empty string, so the label getters do not return null.
			_strTeamLabel = pLabel ?? string.Empty;
			if (txtTeamFileserver != null)
				txtTeamFileserver.StringValue = _strTeamLabel;
		}

		public void SetPersonalFileserverLabel (string pLabel)
		{
			_strPersonalLabel = pLabel ?? string.Empty;
			if (txtPersonalFileserver != null)
				txtPersonalFileserver.StringValue = _strPersonalLabel;
		}

		public void SetCreateTeamFileserver (bool pCreate)
		{
			_blnCreateTeam = pCreate;
			if (chkTeamFileserver != null)
				chkTeamFileserver.State = pCreate ? NSCellStateValue.On : NSCellStateValue.Off;
		}

		public void SetCreatePersonalFileserver (bool pCreate)
		{
			_blnCreatePersonal = pCreate;
			if (chkPersonalFileserver != null)
				chkPersonalFileserver.State = pCreate ? NSCellStateValue.On : NSCellStateValue.Off;
		}

		public void SetTeamFileserverValidationStatus (GUIValidationStatus pValue)
		{
			_objTeamStatus = pValue;
			// The status is stored first so that ShowValues can show it again after the nib loads.
			prgTeamBusy.ShowValidationStatus (imgTeamValid, imgTeamInValid, pValue);
		}

		public void SetPersonalFileserverValidationStatus (GUIValidationStatus pValue)
		{
			_objPersonalStatus = pValue;
			prgPersonalBusy.ShowValidationStatus (imgPersonalValid, imgPersonalInValid, pValue);
		}

		public void SetFormIsValid (bool pValue)
		{
			_blnFormIsValid = pValue;
			// The Continue button's enabled state always matches the last value given, including
			// one given before the nib loaded.
			if (btnContinue != null)
				btnContinue.Enabled = pValue;
		}

		public void SetEnablePersonalFileserver (bool pValue)
		{
			_blnEnablePersonal = pValue;
			// The chained assignment gives the text field and the checkbox the same enabled state
			// from one value.
			if (chkPersonalFileserver != null)
				chkPersonalFileserver.Enabled = txtPersonalFileserver.Enabled = pValue;
		}
		#endregion

		/// <summary>
		/// Shows what was set before the nib was loaded.
		/// </summary>
		private void ShowValues ()
		{
			// Each stored value goes back through its own setter, which stores it unchanged and
			// now finds the outlets connected.
			SetTeamFileserverLabel (_strTeamLabel);
			SetPersonalFileserverLabel (_strPersonalLabel);
			SetCreateTeamFileserver (_blnCreateTeam);
			SetCreatePersonalFileserver (_blnCreatePersonal);
			SetTeamFileserverValidationStatus (_objTeamStatus);
			SetPersonalFileserverValidationStatus (_objPersonalStatus);
			SetFormIsValid (_blnFormIsValid);
			SetEnablePersonalFileserver (_blnEnablePersonal);
		}

		partial void btnContinueClicked (NSObject sender)
		{
			if (continueClicked != null)
				continueClicked ();
		}

		partial void btnCancelClicked (NSObject sender)
		{
			if (cancelClicked != null)
				cancelClicked ();
		}

		partial void lnkMoreInfoClicked (NSObject sender)
		{
			if (moreInfoClicked != null)
				moreInfoClicked ();
		}

		/// <summary>
		/// Ticking a fileserver validates it; unticking it validates the other one.
		/// </summary>
		partial void chkTeamFileserverClicked (NSObject sender)
		{
			// The flag is read from the checkbox before the validator is chosen, so the choice
			// reflects the new state: On means true and selects validateTeamFileserver.
			_blnCreateTeam = chkTeamFileserver.State == NSCellStateValue.On;
			ChangedEventHandler objValidate = _blnCreateTeam ? validateTeamFileserver : validatePersonalFileserver;
			if (objValidate != null)
				objValidate ();
		}

		partial void chkPersonalFileserverClicked (NSObject sender)
		{
			_blnCreatePersonal = chkPersonalFileserver.State == NSCellStateValue.On;
			// This is the same rule with the roles swapped: unticking the personal fileserver
			// means false and selects validateTeamFileserver.
			ChangedEventHandler objValidate = _blnCreatePersonal ? validatePersonalFileserver : validateTeamFileserver;
			if (objValidate != null)
				objValidate ();
		}

		protected override void Dispose (bool disposing)
		{
			// Outlets are released only on an explicit dispose, and the base class is then
			// disposed in either case.
			if (disposing)
				ReleaseDesignerOutlets ();
			base.Dispose (disposing);
		}
	}
}
