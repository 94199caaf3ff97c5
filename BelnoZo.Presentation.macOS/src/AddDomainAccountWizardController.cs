/*
 * Drives the add-domain-account wizard window. Email, username and password are exposed as
 * key-value-observable NSString properties that the nib binds to, and the continue, cancel and
 * retry buttons raise events. A presenter fills and reads those fields through the
 * IAddDomainAccountWizard methods, which use NSString's implicit conversion to and from .NET
 * strings. Validation status switches between a progress indicator and valid/invalid images, while
 * account status and Reset both lead to the email view. Each NSString setter disposes the value it
 * replaces, so the controller owns every string it holds until Dispose.
 */
using System;
using BelnoZo.Presentation.Interfaces;

using CoreGraphics;
using Foundation;
using AppKit;

namespace BelnoZo.Presentation.macOS
{
	public partial class AddDomainAccountWizardController : BaseWindowController, IAddDomainAccountWizard
	{
        /// <summary>
        /// Last account status pushed by the presenter; Reset puts it back to None.
        /// </summary>
        private GUIAccountStatus _objAccountStatus;
        /// <summary>
        /// Current validation state; it starts as Waiting, and AwakeFromNib applies Waiting again
        /// so the indicators start hidden.
        /// </summary>
        private BelnoZo.Presentation.Interfaces.GUIValidationStatus _objValidationStatus = GUIValidationStatus.Waiting;

        /// <summary>
        /// Backing stores for the bound properties; they are null until first set and disposed by
        /// the setters when replaced.
        /// </summary>
        private NSString _strPassword;
        private NSString _strEmail;
        private NSString _strUsername;
        private bool _blnAllowResend;

        #region Constructors

        // Called when created from unmanaged code
        public AddDomainAccountWizardController (IntPtr handle) : base (handle)
		{
		}
	
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public AddDomainAccountWizardController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public AddDomainAccountWizardController () : base ("AddDomainAccountWizard")
		{
		}

        public override void AwakeFromNib()
        {
            // Runs before base.AwakeFromNib so the spinner and both images start hidden and the
            // spinner is stopped; this needs the outlets, which Cocoa has connected by the time
            // awakeFromNib is called.
            this.SetValidationStatus(GUIValidationStatus.Waiting);
            base.AwakeFromNib();

            this.Logo.Image = Icons.Instance.logo_logon;
            // Sets the drawing size of the logo image to 210 by 40 points and, below, of the
            // repeater image to 1 by 139 points, whatever size the source images have.
            this.Logo.Image.Size = new CGSize(210f, 40f);
            this.Repeater.Image = Icons.Instance.wizard_repeater;
            this.Repeater.Image.Size = new CGSize(1f, 139f);
        }

		//strongly typed window accessor
		public new AddDomainAccountWizard Window
		{
			// Casts the window loaded from the nib; the cast throws if that window is not an
			// AddDomainAccountWizard.
			get { return (AddDomainAccountWizard)base.Window; }
        }

		#endregion

        #region IAddDomainAccountWizard methods
        public event ClickEventHandler continueClicked;

        public event ClickEventHandler cancelClicked;

        public event ClickEventHandler retryClicked;

        public event ClickEventHandler searchAccountClicked;

        /// <summary>
        /// Returns the bound NSString through its implicit conversion to string; the getters below
        /// work the same way.
        /// </summary>
        public string GetEmailAddress()
        {
            return this.Email;
        }

        public string GetPassword()
        {
            return this.Password;
        }

        public string GetUsername()
        {
            return this.Username;
        }

        public void SetAllowResendInvitationMail(bool pValue)
        {
            this.AllowResend = pValue;
        }

        /// <summary>
        /// The invitation and confirmation setters both write the same allowresend flag, so
        /// whichever is called last wins.
        /// </summary>
        public void SetAllowResendConfirmationMail(bool pValue)
        {
            this.AllowResend = pValue;
        }

        public void SetEmailAddress(string pValue)
        {
            this.Email = new NSString(pValue);
        }

        public void SetPassword(string pValue)
        {
            this.Password = new NSString(pValue);
        }

        public void SetUsername(string pValue)
        {
            this.Username = new NSString(pValue);
        }

        public void SetAccountStatus(GUIAccountStatus pValue)
        {
            _objAccountStatus = pValue;
            SetGuiStatus();
        }

        public void SetValidationStatus(BelnoZo.Presentation.Interfaces.GUIValidationStatus pValue)
        {
            _objValidationStatus = pValue;
            // Every call first hides all three indicators and stops the spinner, so only the
            // matching case below shows anything; Waiting, or any value without a case, leaves all
            // of them hidden.
            this.prgindicator.Hidden = true;
            this.imgValid.Hidden = true;
            this.imgInValid.Hidden = true;
            this.prgindicator.StopAnimation(this.prgindicator);
            switch(pValue)
            {
                // Example: Loading shows the spinner and starts it; a later Valid call stops and
                // hides it again before showing the valid image.
                case GUIValidationStatus.Loading:
                    this.prgindicator.Hidden = false;
                    this.prgindicator.StartAnimation(this.prgindicator);
                    break;
                case GUIValidationStatus.Error:
                    this.imgInValid.Hidden = false;
                    break;
                case GUIValidationStatus.Valid:
                    this.imgValid.Hidden = false;
                    break;
            }
        }

        public void SetConnected(bool pValue)
        {
        }

        public void SetUseComputerCredentials(bool pValue)
        {
        }

        #endregion 
        public NSView VisibleView { get; private set; }

        public void Reset()
        {
            // Empty strings rather than null, so bound fields show empty text after a reset; each
            // setter disposes the value it replaces.
            this.Password = new NSString();
            this.Username = new NSString();
            this.Email = new NSString();
            this._objAccountStatus = GUIAccountStatus.None;

            this.SetGuiStatus();
        }

        private void SetGuiStatus()
        {
            // Every account status, None included, shows the email view.
            this.showView(this.vwEmail);
        }

        #region Private sub methodes

        private void showView(NSView pView)
		{
            // Compares the native objects behind the views, so two managed wrappers of one view
            // count as the same; two nulls also return early.
            if ((pView != null && this.VisibleView != null && pView.Self == this.VisibleView.Self) || (pView == null && this.VisibleView == null))
                return;

            // Only records the view; nothing here changes the window's view hierarchy.
            this.VisibleView = pView;
		}

        partial void btnContinueClicked(NSObject sender)
        {
            // Each button action raises its event only when a handler is subscribed, with no
            // arguments.
            if (this.continueClicked != null)
                this.continueClicked();
        }

        partial void btnCancelClicked(NSObject sender)
        {
            if (this.cancelClicked != null)
                this.cancelClicked();
        }

        partial void btnRetryClicked(NSObject sender)
        {
            if (this.retryClicked != null)
                this.retryClicked();
        }
        #endregion
        #region Binding
        [Export ("allowresend")]
        public bool AllowResend
        {
            get
            {
                return this._blnAllowResend;
            }
            [Export("setAllowresend:")]
            set
            {
                // The will/did change pair sends key-value-observing notices so controls bound to
                // allowresend refresh when the value is set from code.
                this.WillChangeValue("allowresend");
                this._blnAllowResend = value;
                this.DidChangeValue("allowresend");
            }
        }

        [Export("email")]
        public NSString Email
        {
            get
            {
                return this._strEmail;
            }

            [Export("setEmail:")]
            set
            {
                this.WillChangeValue("email");
                // The previous NSString is disposed before being replaced, so callers must not
                // keep using a string after handing it over and having it replaced.
                this.SafeDispose(this._strEmail);
                this._strEmail = value;
                this.DidChangeValue("email");
            }
        }

        [Export("password")]
        public NSString Password
        {
            get
            {
                return this._strPassword;
            }

            [Export("setPassword:")]
            set
            {
                this.WillChangeValue("password");
                this.SafeDispose(this._strPassword);
                this._strPassword = value;
                this.DidChangeValue("password");
            }
        }

        [Export("username")]
        public NSString Username
        {
            get
            {
                return this._strUsername;
            }

            [Export("setUsername:")]
            set
            {
                this.WillChangeValue("username");
                this.SafeDispose(this._strUsername);
                this._strUsername = value;
                this.DidChangeValue("username");
            }
        }
        #endregion Binding

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the current field values and then the outlets only on explicit
                // disposal; the finalizer path leaves managed objects alone.
                this.SafeDispose(this.Username, this.Password, this.Email);

                this.ReleaseDesignerOutlets();
            }


            base.Dispose(disposing);
        }

	}
}
