namespace BelnoZo.Presentation.macOS
{
	using System;
	using Foundation;
	using Logging;
	using AppKit;
	using CoreGraphics;
	using System.Collections.Generic;
	using BelnoZo.Presentation.Interfaces;
	using BelnoZo.Presentation.Interfaces.Properties;
	using BelnoZo.Branding;

    [Register("AddAccountWizard")]
    public class AddAccountWizard : NSWindow
    {
        #region constructors
        public AddAccountWizard(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
        public AddAccountWizard(NSCoder coder) : base(coder)
		{
		}

		public override void AwakeFromNib ()
		{

            base.AwakeFromNib();
        }
		#endregion
    }

    [Register("AddAccountWizardController")]
    public partial class AddAccountWizardController : BaseWindowController, IAddAccountWizard
    {
        #region members
        /// <summary>
        /// Chooses which panel SetGuiStatus shows. Until it is set, it holds the enum's default
        /// value.
        /// </summary>
        private GUIAccountStatus _objAccountStatus;
        /// <summary>
        /// EnableNext is true only while this is Valid.
        /// </summary>
        private GUIValidationStatus _objValidationStatus = GUIValidationStatus.Unknown;
        /// <summary>
        /// Each NSString field is owned by this controller. Its setter disposes the old instance
        /// and Dispose releases the current one.
        /// </summary>
        private NSString _strEnterPassword = new NSString();
        private NSString _strConfirmPassword = new NSString();
        private NSString _strCreatePassword = new NSString();
        private NSString _strTwoFactorCode = new NSString();
        private NSString _strEmail = new NSString();
        private NSString _strUsername = new NSString();
        private bool _blnUsesTwoFactorAuth = false;
        /// <summary>
        /// Set by ShowSamlUsername. SetGuiStatus reads it to pick the SAML panel for existing or
        /// not-activated accounts.
        /// </summary>
        private bool _useSaml = false;
        private bool _blnAllowResend = true;
        private bool _blnEmailEditable = true;
        private NSString _strFirstName = new NSString();
        private NSString _strLastName = new NSString();
        #endregion

        #region constructors
        public AddAccountWizardController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
        public AddAccountWizardController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AddAccountWizardController"/> class.
		/// </summary>
        public AddAccountWizardController()
            : base("AddAccountWizard")
        {
		}

		/// <summary>
		/// SetValidationStatus runs before base.AwakeFromNib and uses prgindicator, imgValid and
		/// imgInValid, so those outlets must already be connected here.
		/// </summary>
		public override void AwakeFromNib()
		{
            SetValidationStatus(GUIValidationStatus.Unknown);
			base.AwakeFromNib();
            Logo.Image = Icons.Instance.logo_logon;
            // Forces the logo image to 210×40 points whatever its native size.
            Logo.Image.Size = new CoreGraphics.CGSize(210, 40);
            lnkTermsOfService.StrButtonText = (NSString)string.Format(LocalizedStrings.AddAccountWizard_lblTermsOfService, BrandSettings.AppDisplayName);
        }
		#endregion

		#region IAddAccountWizard
		/// <summary>
		/// Continue button has been clicked
		/// </summary>
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler continueClicked;

		/// <summary>
		/// Next button has been clicked
		/// </summary>
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler nextClicked;

		/// <summary>
		/// Cancel button has been clicked
		/// </summary>
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler cancelClicked;

		/// <summary>
		/// Binds to the retry clicked method.
		/// </summary>
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler retryClicked;

        /// <summary>
        /// Resend account confirmation email clicked
        /// </summary>
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler resendConfirmationMailClicked;

        /// <summary>
        /// Emailfield has changed
        /// </summary>
        public event BelnoZo.Presentation.Interfaces.genericEventHandler<string> emailChanged;

        /// <summary>
        /// Terms of service clicked
        /// </summary>
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler termsOfServiceClicked;


        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <returns>The username.</returns>
        public string GetUsername()
        {
            // Username is an NSString. ToString converts it for the interface.
            return Username.ToString();
        }

		/// <summary>
		/// Gets the email.
		/// </summary>
		/// <returns>String, if valid else null</returns>
		public string GetEmailAddress()
        {
            // These getters return the NSString properties through an implicit conversion to
            // string.
            return Email;
        }

		/// <summary>
		/// Gets the confirmed password.
		/// </summary>
		/// <returns></returns>
		public string GetConfirmedPassword()
        {
            return ConfirmPassword;
        }

		/// <summary>
		/// Gets the create password.
		/// </summary>
		/// <returns></returns>
		public string GetCreatePassword()
        {
            return CreatePassword;
        }

		/// <summary>
		/// Gets the password.
		/// </summary>
		/// <returns></returns>
		public string GetPassword()
        {
            return EnterPassword.ToString();
        }

		/// <summary>
		/// Gets the two factor code.
		/// </summary>
		/// <returns></returns>
		public string GetTwoFactorCode()
        {
            return TwoFactorCode.ToString();
        }

        /// <summary>
        /// Returns the first name typed by user
        /// </summary>
        public string GetFirstName()
        {
            return FirstName;
        }

		/// <summary>
		/// Returns the last name typed by user
		/// </summary>
		public string GetLastName()

		{
            return LastName;
		}

		/// <summary>
		/// Sets allow to resend the invitation-mail
		/// </summary>
		public void SetAllowResendInvitationMail(bool pValue)
		{
            // Invitation and confirmation resend share the single AllowResend flag.
            AllowResend = pValue;
        }

		/// <summary>
		/// Sets allow to resend the confirmation-mail
		/// </summary>
		public void SetAllowResendConfirmationMail(bool pValue)
		{
			AllowResend = pValue;
		}

		/// <summary>
		/// Sets the email address.
		/// </summary>
		/// <param name="pValue">The email address.</param>
		public void SetEmailAddress(string pValue)
        {
            // Assigning Email raises emailChanged, so this call starts revalidation just like user
            // typing does.
            Email = new NSString(pValue);
        }

		/// <summary>
		/// Sets confirmed password.
		/// </summary>
		/// <param name="pValue">The confirmed password.</param>
		public void SetConfirmedPassword(string pValue)
        {
            ConfirmPassword = new NSString(pValue);
        }

		/// <summary>
		/// Sets create password.
		/// </summary>
		/// <param name="pValue">The new password.</param>
		public void SetCreatePassword(string pValue)
        {
            CreatePassword = new NSString(pValue);
        }

		/// <summary>
		/// Sets password.
		/// </summary>
		/// <param name="pValue">The password.</param>
		public void SetPassword(string pValue)
        {
            EnterPassword = new NSString(pValue);
        }

        /// <summary>
        /// Sets two factor auth.
        /// </summary>
        /// <param name="pValue">If set to <c>true</c> p value.</param>
        public void SetTwoFactorAuth (bool pValue)
        {
            TwoFactorAuth = pValue;
            // Re-applies the current account status. showView returns at once when the panel is
            // already visible.
            SetGuiStatus();
        }

        /// <summary>
        /// Sets first name.
        /// </summary>
        /// <param name="pValue">The first name.</param>
        public void SetFirstName (string pValue)
		{
			FirstName = new NSString(pValue);
		}

		public void SetLastName (string pValue)
		{
			LastName = new NSString(pValue);
		}

        /// <summary>
        /// Set account status.
        /// </summary>
        /// <param name="pValue">Enum value.</param>
		public void SetAccountStatus(GUIAccountStatus pValue)
        {
            _objAccountStatus = pValue;
            // Switches the visible panel to match the new status, with animation.
            SetGuiStatus();
        }

		public void SetValidationStatus(GUIValidationStatus pValue)
        {
            // The WillChange/DidChange pair around this method tells observers that enableNext,
            // which is derived from the validation status, may change.
            this.WillChangeValue("enableNext");

            if (pValue != GUIValidationStatus.Invalid || pValue != GUIValidationStatus.Unknown)
                EmailEditable = true;
            else
                EmailEditable = false;

            // Clears every indicator first, so exactly one of spinner, valid or invalid mark shows
            // afterwards, or none for any other status.
            _objValidationStatus = pValue;
            prgindicator.Hidden = true;
            imgValid.Hidden = true;
            imgInValid.Hidden = true;
            prgindicator.StopAnimation(this);

            switch (pValue)
            {
                case GUIValidationStatus.Loading:
                    prgindicator.Hidden = false;
                    prgindicator.StartAnimation(this);
                    break;
                case GUIValidationStatus.Invalid:
                    imgInValid.Hidden = false;
                    break;
                case GUIValidationStatus.Valid:
                    imgValid.Hidden = false;
                    break;
            }

            this.DidChangeValue("enableNext");

        }

        /// <summary>
        /// Only stores the flag. It takes effect the next time SetGuiStatus runs.
        /// </summary>
        public void ShowSamlUsername(bool visable)
        {
            _useSaml = visable;
        }

        /// <summary>
        /// Reset the UI.
        /// </summary>
        public void Reset()
        {
            // Every field gets its own empty NSString, because each setter disposes its previous
            // value.
            var reset = new NSString();
            EnterPassword = reset;
            TwoFactorCode = new NSString();
            FirstName = new NSString();
            LastName = new NSString();
			CreatePassword = new NSString();
			ConfirmPassword = new NSString();

            // Returns to the first step (vwNext). Email and Username are left unchanged.
            _objAccountStatus = GUIAccountStatus.Default;
            SetGuiStatus();
        }
		#endregion

		#region extended Methods
		/// <summary>
		/// Sets the email editable attribute
		/// </summary>
		/// <value><c>true</c> if editable; otherwise, <c>false</c>.</value>
		[Export ("emaileditable")]
        public bool EmailEditable
        {
            get
            {
                return _blnEmailEditable;
            }

            [Export ("setEmaileditable:")]
            set
            {
                // Notifies observers on every assignment, even when the value is unchanged.
                this.WillChangeValue("emaileditable");
                _blnEmailEditable = value;
                this.DidChangeValue("emaileditable");
            }
        }

        /// <summary>
		/// Sets the twofactorauth.
		/// </summary>
		/// <value>The twofactorauth.</value>
		[Export ("twofactorauth")]
        public bool TwoFactorAuth
        {
            get
            {
                return _blnUsesTwoFactorAuth;
            }

            [Export ("setTwofactorauth:")]
            set
            {
                this.WillChangeValue("twofactorauth");
                _blnUsesTwoFactorAuth = value;
                this.DidChangeValue("twofactorauth");
            }
        }

        [Export ("allowresend")]
        public bool AllowResend
        {
            get
            {
                return _blnAllowResend;
            }

            [Export ("setAllowresend:")]
            set
            {
                this.WillChangeValue("allowresend");
                _blnAllowResend = value;
                this.DidChangeValue("allowresend");
            }
        }

        //Make sure Cocoa reads the right name when trying to access the property
        [Export ("email")]
        public NSString Email {
            // The setter does no equality check and disposes the previous instance, so assigning
            // the current Email again disposes it and then stores it.
            get { return _strEmail; }
            [Export ("setEmail:")]
            set {
                this.WillChangeValue("email");
                if (_strEmail != null)
                {
                    _strEmail.Dispose();
                }
                _strEmail = value;
                this.DidChangeValue("email");

                //Needed to revalidate
                if (emailChanged != null)
                    emailChanged((string)value);
            }
        }

        //Make sure Cocoa reads the right name when trying to access the property
        [Export ("username")]
        public NSString Username {
            get { return _strUsername; }
            [Export ("setUsername:")]
            set {
                this.WillChangeValue("username");
                if (_strUsername != null)
                {
                    _strUsername.Dispose();
                }
                _strUsername = value;
                this.DidChangeValue("username");
            }
        }

        //Make sure Cocoa reads the right name when trying to access the property
        [Export ("enterpassword")]
        public NSString EnterPassword {
            get { return _strEnterPassword; }
            [Export ("setEnterpassword:")]
            set {
                this.WillChangeValue("enterpassword");
                if (_strEnterPassword != null)
                {
                    _strEnterPassword.Dispose();
                }
                _strEnterPassword = value;
                this.DidChangeValue("enterpassword");
            }
        }

          //Make sure Cocoa reads the right name when trying to access the property
        [Export ("twofactorcode")]
        public NSString TwoFactorCode {
            get { return _strTwoFactorCode; }
            [Export ("setTwofactorcode:")]
            set {
                this.WillChangeValue("twofactorcode");
                if (_strTwoFactorCode != null)
                {
                    _strTwoFactorCode.Dispose();
                }
                _strTwoFactorCode = value;
                this.DidChangeValue("twofactorcode");
            }
        }

        //Make sure Cocoa reads the right name when trying to access the property
        [Export ("confirmpassword")]
        public NSString ConfirmPassword {
            get { return _strConfirmPassword; }
            [Export ("setConfirmpassword:")]
            set {
                this.WillChangeValue("confirmpassword");
                if (_strConfirmPassword != null)
                {
                    _strConfirmPassword.Dispose();
                }
                _strConfirmPassword = value;
                this.DidChangeValue("confirmpassword");
            }
        }

        //Make sure Cocoa reads the right name when trying to access the property
        [Export ("createpassword")]
        public NSString CreatePassword {
            get { return _strCreatePassword; }
            [Export ("setCreatepassword:")]
            set {
                this.WillChangeValue("createpassword");
                if (_strCreatePassword != null)
                {
                    _strCreatePassword.Dispose();
                }
                _strCreatePassword = value;
                this.DidChangeValue("createpassword");
            }
        }

        //Make sure Cocoa reads the right name when trying to access the property
        [Export ("firstname")]
        public NSString FirstName {
            get { return _strFirstName; }
            [Export ("setFirstname:")]
            set {
                this.WillChangeValue("firstname");
                if (_strFirstName != null)
                {
                    _strFirstName.Dispose();
                }
                _strFirstName = value;
                this.DidChangeValue("firstname");
            }
        }

        [Export ("lastname")]
        public NSString LastName {
            get { return _strLastName; }
            [Export ("setLastname:")]
            set {
                this.WillChangeValue("lastname");
                if (_strLastName != null)
                {
                    _strLastName.Dispose();
                }
                _strLastName = value;
                this.DidChangeValue("lastname");
            }
        }

        [Export ("enableNext")]
		public bool EnableNext {
			get {
				// Derived property with no setter. Observers learn of changes only through
				// SetValidationStatus.
				switch (_objValidationStatus)
				{
					case GUIValidationStatus.Valid:
						return true;
					default:
						return false;
				}
			}
		}

		protected override void Dispose (bool disposing)
		{
            if (disposing)
            {
                // Releases every owned NSString and then the outlets before the base class
                // disposes.
                this.SafeDispose(_strEnterPassword);
                this.SafeDispose(_strConfirmPassword);
                this.SafeDispose(_strCreatePassword);
                this.SafeDispose(_strTwoFactorCode);
                this.SafeDispose(_strEmail);
                this.SafeDispose(_strUsername);
                this.SafeDispose(_strFirstName);
                this.SafeDispose(_strLastName);
                ReleaseDesignerOutlets();
            }

			base.Dispose(disposing);
		}

        new public AddAccountWizard Window {
            get { return (AddAccountWizard)base.Window; }
        }
		#endregion

		#region private Methods
		private void SetGuiStatus()
		{
			// Any status without a case here leaves the current panel unchanged.
			switch (_objAccountStatus)
			{
				case GUIAccountStatus.Existing:
					showView((_useSaml) ? vwExistingSaml : this.vwExisting);
					break;
                case GUIAccountStatus.NotActivated:
                    showView((_useSaml) ? vwExistingSaml : this.vwExisting);
					break;
				case GUIAccountStatus.LdapCreate:
				case GUIAccountStatus.Create:
					showView(this.vwNew);
					break;
				case GUIAccountStatus.WaitingForActivation:
					showView(this.vwConfirmed);
					break;
				case GUIAccountStatus.Default:
					showView(this.vwNext);
					break;
			}
		}
        #endregion

        #region AddAccount Animations

        /// <summary>
		/// Shows given view fancy
		/// </summary>
		/// <param name="pView">View to show</param>
		void showView (NSView pView)
        {
			//Toggling the same view doesn't change anything
			if ((pView != null && VisibleView != null && pView.Self == VisibleView.Self) ||
				(pView == null && VisibleView == null))
				return;

			// Net change in window height, equal to the new panel height minus the old one.
			// Example: hiding 120 and showing 200 gives +80.
			nfloat sizeChange = 0;

            #region AnimationInfo
            NSMutableDictionary animationInfoHide = null;
            NSMutableDictionary animationInfoShow = null;
            NSMutableDictionary animationInfoResize = null;

    	    // Dictionary keys for NSViewAnimation, built from their string values.
    	    NSString NSViewAnimationTargetKey = new NSString("NSViewAnimationTargetKey");
    	    NSString NSViewAnimationEndFrameKey = new NSString("NSViewAnimationEndFrameKey");
            NSString NSViewAnimationEffectKey = new NSString("NSViewAnimationEffectKey");
            NSString NSViewAnimationFadeOut = new NSString("NSViewAnimationFadeOutEffect");
            NSString NSViewAnimationFadeIn = new NSString("NSViewAnimationFadeInEffect");
            #endregion

            #region HideView
            if (VisibleView != null)
			{
				sizeChange -= VisibleView.Frame.Size.Height;

				animationInfoHide = new NSMutableDictionary();
	            animationInfoHide[NSViewAnimationTargetKey] = VisibleView;

		        //Move the visible view outside
		        CGRect pos = VisibleView.Frame;
		        // Ends the old panel fully below the window's bottom edge, 50 points past its own
		        // height.
		        pos.Y = -pos.Size.Height - 50;
				animationInfoHide[NSViewAnimationEndFrameKey] = NSValue.FromCGRect(pos);

				//Set the effect
				animationInfoHide[NSViewAnimationEffectKey] = NSViewAnimationFadeOut;
			}
			#endregion

			#region ShowView
			if (pView != null)
			{
				//Adjust height of the window based on the new view
                CGRect pos = pView.Frame;
				// Starts the new panel off-screen below, so it slides up into place.
				pos.Y = -pos.Size.Height - 50;
				pView.Frame = pos;

				sizeChange += pView.Frame.Size.Height;

				animationInfoShow = new NSMutableDictionary();
				animationInfoShow[NSViewAnimationTargetKey] = pView;

                //Move the new view as far inside as it can be
                pos = pView.Frame;
				// The new panel ends 5 points above the bottom of its superview.
				pos.Y = 5;
				animationInfoShow[NSViewAnimationEndFrameKey] = NSValue.FromCGRect(pos);

                //Set the effect
				animationInfoShow[NSViewAnimationEffectKey] = NSViewAnimationFadeIn;
			}
			#endregion

			#region ResizeWindow
			if (sizeChange != 0)
			{
				animationInfoResize = new NSMutableDictionary();
				animationInfoResize[NSViewAnimationTargetKey] = Window;

                // We want to enlarge the window height not the view here
				CGRect newWindowSize = Window.Frame;

				newWindowSize.Height += sizeChange;
				// Moving the origin down by the same amount keeps the window's top edge in place.
				// AppKit's origin is at the bottom left.
				newWindowSize.Y -= sizeChange;

				animationInfoResize[NSViewAnimationEndFrameKey] = NSValue.FromCGRect(newWindowSize);
			}
            #endregion

            //Setup Animation
			List<NSMutableDictionary> lstAnimationInfo = new List<NSMutableDictionary>();

			// The resize entry is added first, then hide, then show. They all run together in one
			// animation.
			if (animationInfoResize != null)
				lstAnimationInfo.Add(animationInfoResize);
			if (animationInfoHide != null)
				lstAnimationInfo.Add(animationInfoHide);
			if (animationInfoShow != null)
				lstAnimationInfo.Add(animationInfoShow);

			//Start animation
			NSDictionary[] animationArray = lstAnimationInfo.ToArray();
            var animation = new NSViewAnimation(animationArray);
            // Duration is in seconds.
            animation.Duration = 1;
            animation.AnimationCurve = NSAnimationCurve.EaseIn;
            animation.StartAnimation();

			//Store the visible view
			VisibleView = pView;
		}
        public NSView VisibleView { get; set; }
        #endregion

        #region Events
        #region IAddAccountWizard implemented

		[Action("btnContinueClicked:")]
		void btnContinueClicked(NSObject sender)
		{
			if (continueClicked != null)
				continueClicked();
		}

        [Action("btnResendClicked:")]
        void btnResendClicked(NSObject pSender)
        {
            // Resend fires only while the account is waiting for activation. In any other state
            // the button does nothing.
            if (_objAccountStatus == GUIAccountStatus.WaitingForActivation && resendConfirmationMailClicked != null)
                resendConfirmationMailClicked();
        }

        [Action("btnRetryClicked:")]
        void btnRetryClicked(NSObject sender)
		{
			if (retryClicked != null)
				retryClicked();
		}

		[Action("btnNextClicked:")]
		void btnNextClicked(NSObject sender)
		{
			// Locks the email field before handlers run, so it cannot be edited while the next
			// step is processed.
			EmailEditable = false;

            if (nextClicked != null)
                nextClicked();
        }

		[Action("btnCancelClicked:")]
		void btnCancelClicked(NSObject sender)
		{
			// Unlocks the email field before notifying handlers.
			EmailEditable = true;
			if (cancelClicked != null)
				cancelClicked();
        }

		[Action("btnTermsOfServiceClicked:")]
		void btnTermsOfServiceClicked(NSObject sender)
		{
			if (termsOfServiceClicked != null)
				termsOfServiceClicked();
		}
		#endregion
		#endregion
    }
}
