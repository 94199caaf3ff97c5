/*
 * Controls the logon window's list of accounts: each email becomes a LogonAccountController held
 * in the Accounts array, and changes to that array are announced under the accounts key. Every add
 * or remove is followed by UpdateNextKeyViews, which chains the rows for keyboard navigation, and
 * by RedrawLogon, which hands the array to the Logon window to lay out the rows and animate its
 * height. The per-account logon, logoff and forgot-password events are relayed through this
 * controller's own events. The presenter drives single rows through setter methods that locate a
 * row by its email.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using Foundation;
using CoreGraphics;
using AppKit;
using ObjCRuntime;
using Logging;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.macOS
{
    [Register("LogonController")]
    public class LogonController : BaseWindowController,ILogon,INSTableViewDataSource
    {
        #region Constructors

        // Called when created from unmanaged code
        public LogonController(IntPtr handle) : base(handle)
        {
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public LogonController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Constructor used to create a new version of our object
        /// </summary>
        public LogonController() : base("Logon")
        {
        }
        #endregion
        #region Private Variables

        /// <summary>
        /// Backs AddAccountVisible; it stays false until a caller such as SetHideAddAccount sets
        /// it.
        /// </summary>
        private bool _blnAddAccountVisible;

        private NSMutableArray _arrAccounts = new NSMutableArray();

        #endregion

        public event genericEventHandler<string, string, string, bool> logonClicked;
        public event genericEventHandler<string> logoffClicked;

        public event genericEventHandler<string> forgotPasswordClicked;
        public event genericEventHandler addAccountClicked;

        public override void AwakeFromNib()
        {
            Logo.Image = Icons.Instance.logo_logon;
            NSTableColumn objColumn = AccountTable.TableColumns()[0];
            if (objColumn != null)
                objColumn.DataCell = new ViewCell();

            UpdateNextKeyViews();
            RedrawLogon();

            // redraw the window when the animation is done
            Window.DoneAnimating -= Window_DoneAnimating;
            // Removing the handler before adding it keeps a single subscription even if
            // AwakeFromNib runs again. The window is redrawn once more after each animation,
            // because Logon.RedrawLogon ignores calls made while an animation runs, and changes
            // from that time would otherwise not be shown.
            Window.DoneAnimating += Window_DoneAnimating;

            base.AwakeFromNib();
        }

        void Window_DoneAnimating(object sender, EventArgs e)
        {
            RedrawLogon();
        }

        #region ILogon interface

        /// <summary>
        /// The add-account link is visible when hiding is not requested, so passing true hides it.
        /// </summary>
        public void SetHideAddAccount(bool pValue){ AddAccountVisible = !pValue; }
        public void SetUseComputerCredentials(bool pValue){}

        public void SetUseTwoFactorAuth(string pEmail, bool pValue)
        {
            LogonAccountController objController = GetAccount(pEmail);
            // An unknown email skips the assignment, but the window is still redrawn.
            if (objController != null) objController.TwoFactorAuth = pValue;

            RedrawLogon();
        }

        public void SetAccounts(Dictionary<string, GUILogonState> lstEmails)
        {
            // Rows are appended in the dictionary's enumeration order, and keys are not checked
            // against existing rows, so an email already listed gets a second row.
            foreach (KeyValuePair<string, GUILogonState> de in lstEmails)
            {
                AddAccountInternal(de.Key, de.Value);
            }
            // Key views and layout are updated once after the whole batch rather than once per
            // account.
            UpdateNextKeyViews();
            RedrawLogon();
        }
        void AddAccountInternal(string pEmail, GUILogonState pLogonState)
        {
            LogonAccountController objAccount = new LogonAccountController(pEmail, pLogonState);
            // These subscriptions are paired with the unsubscriptions in RemoveAccount.
            objAccount.logonClicked += ObjAccount_LogonClicked;
            objAccount.logoffClicked += ObjAccount_LogoffClicked;
            objAccount.forgotPasswordClicked += ObjAccount_ForgotPasswordClicked;

            //Should always add at the bottom
            this.WillChangeValue("accounts");
            Accounts.Add(objAccount);
            this.DidChangeValue("accounts");
        }   
        public void AddAccount(string pEmail, GUILogonState pLogonState)
        {
            AddAccountInternal(pEmail, pLogonState);
            UpdateNextKeyViews();
            RedrawLogon();
        }
        void ObjAccount_LogonClicked(string email, string password, string twoFactorCode, bool rememberPassword)
        {
            if (logonClicked != null)
                logonClicked(email, password, twoFactorCode, rememberPassword);
        }
        void ObjAccount_LogoffClicked(string email)
        {
            if (logoffClicked != null)
                logoffClicked(email);
        }
        void ObjAccount_ForgotPasswordClicked(string email)
        {
            if (forgotPasswordClicked != null)
                forgotPasswordClicked(email);
        }
        public void RemoveAccount(string pEmail)
        {
            // The index is signed so the countdown can stop below zero; with an unsigned index,
            // decrementing past 0 would wrap to the maximum value and the loop would not end.
            // Emails are compared case-insensitively here, unlike in GetAccount. The loop stops
            // after the first match, so only one row with a given email is removed.
            for (nint i = (nint)Accounts.Count - 1; i >= 0;i--)
            {
                LogonAccountController objRowView = Accounts.GetItem<LogonAccountController>((nuint)i);
                if (objRowView.Email.ToString().ToLower().Equals(pEmail.ToLower()))
                {
                    // Handlers are detached before the row is dropped, so it no longer reaches
                    // this controller's events.
                    objRowView.logonClicked -= ObjAccount_LogonClicked;
                    objRowView.logoffClicked -= ObjAccount_LogoffClicked;
                    objRowView.forgotPasswordClicked -= ObjAccount_ForgotPasswordClicked;

                    objRowView.View.RemoveFromSuperview();

                    this.WillChangeValue("accounts");
                    // RemoveObject takes the index, not the object.
                    Accounts.RemoveObject(i);
                    this.DidChangeValue("accounts");

                    UpdateNextKeyViews();
                    RedrawLogon();
                    break;
                }
            }
        }
        public void SetPassword(string pEmail, string pSecurePassword)
        {
            // only set the bound nsPassword for the account with the same email
            LogonAccountController objAccount = GetAccount(pEmail);
            // An email that is not in the list is ignored.
            if (objAccount != null)
                objAccount.Password = new NSString(pSecurePassword);
        }
        public void SetLogonStatus(string pEmail, GUILogonState pState)
        {
            LogonAccountController objAccount = GetAccount(pEmail);
            if (objAccount != null)
                objAccount.LogonStatus = pState;
        }
        public void SetRememberPassword(string pEmail, bool pRemember)
        {
            LogonAccountController objAccount = GetAccount(pEmail);
            if (objAccount != null)
                objAccount.RememberPassword = pRemember;
        }
        public void SetAllowRememberPassword(string pEmail, bool pRemember)
        {
            LogonAccountController objAccount = GetAccount(pEmail);
            if (objAccount != null)
                objAccount.AllowRememberPassword = pRemember;
        }
        public void SetUsername(string pEmail, string pUsername)
        {
            LogonAccountController objAccount = GetAccount(pEmail);
            objAccount.Username = new NSString(pUsername);
        }
        public void UseUsername(string pEmail, bool pShowUsername)
        {
            LogonAccountController objAccount = GetAccount(pEmail);
            objAccount.SetShowUsername(pShowUsername);
            RedrawLogon();
        }
        public string GetUsername(string pEmail)
        {
            LogonAccountController objAccount = GetAccount(pEmail);
            return (string)objAccount.Username;
        }
        public void AllowForgotPassword(string pEmail, bool pAllow)
        {
            GetAccount(pEmail).ForgotPassword.Hidden = !pAllow;
        }
        public void AllowRememberPassword(string pEmail, bool pAllow)
        {
            // The value assigned is pAllow.
            GetAccount(pEmail).AllowRememberPassword = pAllow;
        }
        public void SetSamlFormAuth(string pEmail, bool useFormAuth)
        {
            // Form authentication disables the password field and remember-password and enables
            // the logon button; without it the password field is enabled and the logon button
            // disabled. Each GetAccount call repeats the linear search.
            GetAccount(pEmail).RememberPassword = false;
            GetAccount(pEmail).PasswordField.Enabled = !useFormAuth;
            GetAccount(pEmail).Logon.Enabled = useFormAuth;
        }
        public void ClearTwoFactorAuthCode(string email)
        {
            GetAccount(email).TwoFactorCode = new NSString();
        }

        #endregion

        #region IForm

        LogonAccountController GetAccount(string pEmail)
        {
            // A linear scan that returns the first row whose email equals pEmail exactly, case
            // included, and null when none matches.
            for (uint i = 0;i < Accounts.Count;i++)
            {
                LogonAccountController objController = Accounts.GetItem<LogonAccountController>((uint)i);
                if (objController != null &&
                    (string)objController.Email == pEmail)
                    return objController;
            }
            return null;
        }
        void RedrawLogon()
        {
            // Logon.RedrawLogon returns at once while an animation is running or when the table or
            // screen is missing; the DoneAnimating handler makes up for the skipped call.
            Window.RedrawLogon(Accounts,AccountTable);
        }

        /// <summary>
        /// The interface change to next textbox is using the view's NextKeyView.  Each account needs to know the view of the 
        /// next account
        /// </summary>
        void UpdateNextKeyViews()
        {
            // if the account doesn't have a next account, set it to the first one - it should be set correctly
            for (uint i = 0; i < Accounts.Count; i++)
            {
                LogonAccountController objController = Accounts.GetItem<LogonAccountController>(i);
                if (objController != null)
                {
                    // Each row points to the one after it, and the last row wraps to the first.
                    // With three rows that gives 0→1, 1→2, 2→0; with two rows, 0→1 and 1→0. A
                    // single row matches neither branch, so objNext stays null and SetNextAccount
                    // is not called.
                    LogonAccountController objNext = null;
                    // last one so set the next to be the first one
                    if (i == Accounts.Count - 1 && i > 0)
                        objNext = Accounts.GetItem<LogonAccountController>(0);
                    // otherwise get the next number
                    else if (Accounts.Count > 1)
                        objNext = Accounts.GetItem<LogonAccountController>(i + 1);

                    if (objNext != null)
                        objController.SetNextAccount(objNext);
                }
            }
        }
        #endregion
        // Whether the add account link is visible
        public bool AddAccountVisible
        {
            [Export("addaccountvisible")]
            get { return _blnAddAccountVisible; }
            [Export("setAddaccountvisible:")]
            set
            {
                if (_blnAddAccountVisible != value)
                {
                    // Observers of addaccountvisible are notified only on an actual change.
                    this.WillChangeValue("addaccountvisible");
                    _blnAddAccountVisible = value;
                    this.DidChangeValue("addaccountvisible");
                }
            }
        }

        // List of accounts currently in the window
        public NSMutableArray Accounts
        {
            [Export("accounts")]
            get { return _arrAccounts; }
            [Export("setAccounts:")]
            set
            {
                if (_arrAccounts != value)
                {
                    this.WillChangeValue("accounts");
                    // The previous array is disposed before the new one is stored, so a caller
                    // must not keep using the array it replaced.
                    this.SafeDispose(_arrAccounts);
                    _arrAccounts = value;
                    this.DidChangeValue("accounts");
                }
            }
        }


        //Strongly typed window accessor
        public new Logon Window
        {
            get
            {
                // Throws InvalidCastException if the nib's window is not a Logon.
                return (Logon)base.Window;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes from the window so it no longer calls back into a disposed
                // controller.
                Window.DoneAnimating -= Window_DoneAnimating;
                ReleaseDesignerOutlets();
            }
            base.Dispose(disposing);
        }



        #region Designer generated code

        [Outlet]
        public NSArrayController LogonAccountsArrayController { get; set; }

        [Outlet("accountTable")]
        public BRABERIATable AccountTable { get; set; }

        [Outlet("logo")]
        public NSImageView Logo { get; set; }

        [Outlet("lnkAddAccount")]
        public BRABERIALinkButton LnkAddAccount { get; set; }

        /// <summary>
        /// Action from the nib's add-account link; it does nothing when no one subscribes.
        /// </summary>
        [Export("lnkAddAccountClicked:")]
        void AddAccountClicked(NSObject sender)
        {
            if (addAccountClicked != null)
            {
                addAccountClicked();
            }
        }

        void ReleaseDesignerOutlets()
        {
            this.SafeDispose(LogonAccountsArrayController, Logo, LnkAddAccount);
        }
        #endregion
    }
}
