/*
 * Keeps each value the presenter sets in a private field and copies it to its control only when
 * that outlet is connected, so the text and button setters can run before the nib loads.
 * AwakeFromNib replays the fields through ShowValues and then attaches Changed handlers that copy
 * user edits back into the fields. The getters read those fields rather than the controls. Each
 * button action raises its matching event, and email edits also raise emailChanged with the new
 * text.
 */
using System;
using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Adds the account of the Kerberos (domain) user: the user name found, the email address and
	/// name to register, and the server's answer. The values live in fields, which the controls
	/// update, so what is set before the nib is loaded is shown when it is.
	/// </summary>
	public partial class KerberosAddAccountWizardController : BaseWindowController, IKerberosAddAccountWizard
	{
		/// <summary>
		/// Stored only, as in AddDomainAccountWizardController.
		/// </summary>
		private GUIAccountStatus _objAccountStatus;
		private GUIValidationStatus _objValidationStatus = GUIValidationStatus.Neutral;
		private string _strUsername = string.Empty;
		private string _strEmail = string.Empty;
		private string _strFirstName = string.Empty;
		private string _strLastName = string.Empty;
		private bool _blnAllowResendConfirmation;
		private bool _blnAllowResendInvitation;

		// Called when created from unmanaged code
		public KerberosAddAccountWizardController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public KerberosAddAccountWizardController (NSCoder coder) : base (coder)
		{
		}

		public KerberosAddAccountWizardController () : base ("KerberosAddAccountWizard")
		{
		}

		public override void AwakeFromNib ()
		{
			// ShowValues runs before the Changed handlers are attached, so replaying the stored
			// email raises no emailChanged.
			ShowValues ();
			// Email edits update the field and pass the new text on, so typing "a@b" calls
			// emailChanged with "a@b"; first and last name edits only update their fields.
			txtEmail.Changed += (sender, e) => {
				_strEmail = txtEmail.StringValue;
				if (emailChanged != null)
					emailChanged (_strEmail);
			};
			txtFirstName.Changed += (sender, e) => _strFirstName = txtFirstName.StringValue;
			txtLastName.Changed += (sender, e) => _strLastName = txtLastName.StringValue;
			base.AwakeFromNib ();
		}

		public new KerberosAddAccountWizard Window {
			get { return (KerberosAddAccountWizard)base.Window; }
		}

		#region IKerberosAddAccountWizard
		public event ClickEventHandler continueClicked;
		public event ClickEventHandler cancelClicked;
		public event ClickEventHandler retryClicked;
		public event ClickEventHandler retryAccountSearchClicked;
		public event ClickEventHandler resendConfirmationMailClicked;
		public event ClickEventHandler resendInvitationClicked;
		public event genericEventHandler<string> emailChanged;

		/// <summary>
		/// These return the fields, which the setters and Changed handlers keep in step with the
		/// controls, so they answer before the window loads and give an empty string rather than
		/// null.
		/// </summary>
		public string GetEmailAddress () { return _strEmail; }
		public string GetFirstName () { return _strFirstName; }
		public string GetLastName () { return _strLastName; }

		public void SetAllowResendInvitationMail (bool pValue)
		{
			// The flag is kept so ShowValues can apply it once the button exists; true shows the
			// button and false hides it.
			_blnAllowResendInvitation = pValue;
			if (btnResendInvitation != null)
				btnResendInvitation.Hidden = !pValue;
		}

		public void SetAllowResendConfirmationMail (bool pValue)
		{
			_blnAllowResendConfirmation = pValue;
			if (btnResendConfirmation != null)
				btnResendConfirmation.Hidden = !pValue;
		}

		public void SetUsername (string pValue)
		{
			// Null becomes the empty string, so the getters and the label never receive null.
			_strUsername = pValue ?? string.Empty;
			if (lblUsername != null)
				lblUsername.StringValue = _strUsername;
		}

		public void SetEmailAddress (string pValue)
		{
			_strEmail = pValue ?? string.Empty;
			if (txtEmail != null)
				txtEmail.StringValue = _strEmail;
		}

		public void SetFirstName (string pValue)
		{
			_strFirstName = pValue ?? string.Empty;
			if (txtFirstName != null)
				txtFirstName.StringValue = _strFirstName;
		}

		public void SetLastName (string pValue)
		{
			_strLastName = pValue ?? string.Empty;
			if (txtLastName != null)
				txtLastName.StringValue = _strLastName;
		}

		public void SetAccountStatus (GUIAccountStatus pValue)
		{
			_objAccountStatus = pValue;
		}

		public void SetValidationStatus (GUIValidationStatus pValue)
		{
			// Stored first so ShowValues can apply it again after the nib loads.
			_objValidationStatus = pValue;
			prgindicator.ShowValidationStatus (imgValid, imgInValid, pValue);
		}

		public void SetConnected (bool pValue)
		{
		}

		/// <summary>
		/// Empties the fields and forgets the account status.
		/// </summary>
		public void Reset ()
		{
			// Going through the setters clears the visible text fields too; the username, the
			// resend flags and the validation status are left as they are.
			SetEmailAddress (string.Empty);
			SetFirstName (string.Empty);
			SetLastName (string.Empty);
			_objAccountStatus = GUIAccountStatus.None;
		}
		#endregion

		/// <summary>
		/// Shows what was set before the nib was loaded.
		/// </summary>
		private void ShowValues ()
		{
			// Each setter writes its own field back to itself, so the only effect is pushing the
			// values to the outlets that are now connected.
			SetUsername (_strUsername);
			SetEmailAddress (_strEmail);
			SetFirstName (_strFirstName);
			SetLastName (_strLastName);
			SetAllowResendConfirmationMail (_blnAllowResendConfirmation);
			SetAllowResendInvitationMail (_blnAllowResendInvitation);
			SetValidationStatus (_objValidationStatus);
		}

		partial void btnContinueClicked (NSObject sender)
		{
			// Each action raises its event only when a handler is attached, so a click with no
			// subscriber does nothing.
			if (continueClicked != null)
				continueClicked ();
		}

		partial void btnCancelClicked (NSObject sender)
		{
			if (cancelClicked != null)
				cancelClicked ();
		}

		partial void btnRetryClicked (NSObject sender)
		{
			if (retryClicked != null)
				retryClicked ();
		}

		partial void btnRetryAccountSearchClicked (NSObject sender)
		{
			if (retryAccountSearchClicked != null)
				retryAccountSearchClicked ();
		}

		partial void btnResendConfirmationClicked (NSObject sender)
		{
			if (resendConfirmationMailClicked != null)
				resendConfirmationMailClicked ();
		}

		partial void btnResendInvitationClicked (NSObject sender)
		{
			if (resendInvitationClicked != null)
				resendInvitationClicked ();
		}

		protected override void Dispose (bool disposing)
		{
			// Outlets are released only on an explicit dispose; the finalizer path goes straight
			// to the base class.
			if (disposing)
				ReleaseDesignerOutlets ();
			base.Dispose (disposing);
		}
	}
}
