/*
 * Backs the workspace-creation window through key-value-coded properties that the nib binds to:
 * the account list, the selected email, the file-server label and the button's enabled state. The
 * presenter fills the form with SetAccounts and SetFileserverLabel and reports label checks with
 * SetValidationStatus. User edits come back through the property setters. Non-null label changes
 * raise labelChanged, and every selection change raises accountSelectionChanged. The purchase
 * button raises okClicked with the chosen email, the label and the mount directory derived from
 * that label.
 */
using AppKit;
using Foundation;
using System;
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using ErrorHandling.Interface;

namespace BelnoZo.Presentation.macOS
{
    [Register("CreateWorkspaceController")]
    public class CreateWorkspaceController : BaseWindowController, ICreateWorkspace, IValidateVaultName
    {
        /// <summary>
        /// Holds the same array instance that SetAccounts assigns to Accounts.
        /// </summary>
        NSMutableArray arrAccounts;
        NSString _strFileserverLabel;
        NSString _strSelectedEmail;
        NSMutableArray _arrAccounts;
        bool _blnBtnEnabled;
        bool _blnFormValid;
        #region Properties
        /// <summary>
        /// Bound in the nib; SetValidation keeps this equal to FormValid.
        /// </summary>
        [Export("btnenabled")]
        public bool BtnEnabled
        {
            get
            {
                return _blnBtnEnabled;
            }
            [Export("setBtnenabled:")]
            set
            {
                this.WillChangeValue("btnenabled");
                _blnBtnEnabled = value;
                this.DidChangeValue("btnenabled");
            }
        }

        [Export("accounts")]
        public NSMutableArray Accounts
        {
            get
            {
                return _arrAccounts;
            }
            [Export("setAccounts:")]
            set
            {
                // The old array is disposed before the new one is stored, with observers notified
                // around the swap.
                this.WillChangeValue("accounts");
                if (_arrAccounts != null)
                {
                    _arrAccounts.Dispose();
                }
                _arrAccounts = value;
                this.DidChangeValue("accounts");
            }
        }

        [Export("fileserverlabel")]
        public NSString FileserverLabel
        {
            get
            {
                return _strFileserverLabel;
            }
            [Export("setFileserverlabel:")]
            set
            {
                WillChangeValue("fileserverlabel");
                if (_strFileserverLabel != null)
                {
                    _strFileserverLabel.Dispose();
                }
                _strFileserverLabel = value;
                DidChangeValue("fileserverlabel");
                // Passes the new text to labelChanged so the presenter can revalidate; a null
                // label raises nothing.
                if (labelChanged != null && _strFileserverLabel != null)
                {
                    labelChanged((string)_strFileserverLabel);
                }
            }
        }
        [Export("selectedemail")]
        public NSString SelectedEmail
        {
            get
            {
                return _strSelectedEmail;
            }
            [Export("setSelectedemail:")]
            set
            {
                WillChangeValue("selectedemail");
                if (_strSelectedEmail != null)
                {
                    _strSelectedEmail.Dispose();
                }
                _strSelectedEmail = value;
                DidChangeValue("selectedemail");
                // Unlike the label setter, this raises accountSelectionChanged even when the new
                // value is null.
                if (accountSelectionChanged != null)
                {
                    accountSelectionChanged();
                }
            }
        }
        
        [Export("formvalid")]
        public bool FormValid
        {
            get
            {
                return _blnFormValid;
            }
            [Export("setFormValid:")]
            set
            {
                WillChangeValue("formvalid");
                _blnFormValid = value;
                DidChangeValue("formvalid");
            }
        }
        #endregion
        #region Constructors
        public CreateWorkspaceController(IntPtr handle) : base(handle)
        {
            
        }

        [Export("initWithCoder:")]
        public CreateWorkspaceController(NSCoder coder) : base(coder)
        {
            
        }

        public CreateWorkspaceController() : base("CreateWorkspace")
        {
            
        }
        #endregion

        public event CreateWorkspaceOkClicked okClicked;
        public event LabelChangedEventHandler labelChanged;
        public event genericEventHandler accountSelectionChanged;
        public override void AwakeFromNib()
        {
            // Outlets are connected by now, so the form starts with every indicator hidden and the
            // button disabled.
            SetValidation(GUIValidationStatus.Unknown);
            base.AwakeFromNib();
        }

        public void SetFileserverLabel(string pValue)
        {
            FileserverLabel = new NSString(pValue);
        }
        
        public string GetFileserverLabel()
        {
            return FileserverLabel;
        }

        public void SetUnusedDriveLetters(List<string> pDriveLetters)
        {
            
        }

        
        public void SetFixedDrive(bool pIsFixed, string pDriveLetter)
        {
            
        }

        
        public string GetSelectedDriveLetter()
        {
            // Returns the mount directory that the filesystem singleton derives from the current
            // label.
            return IO.Filesystem.Filesystem.Instance.GetMountDir(FileserverLabel);
        }
        
        public void SetAccounts(List<string> pAccounts)
        {
            // A fresh array is built on each call; assigning it to Accounts disposes the array
            // from the previous call.
            arrAccounts = new NSMutableArray();
            for (int a = 0; a < pAccounts.Count; a++)
            {
                arrAccounts.Add(new NSString(pAccounts[a]));
            }
            Accounts = arrAccounts;
            // The first account becomes the selection and raises accountSelectionChanged; for
            // example, accounts A and B select A. An empty list leaves the previous selection
            // unchanged.
            if (arrAccounts.Count > 0 && arrAccounts.GetItem<NSString>(0) != null)
            {
                SelectedEmail = arrAccounts.GetItem<NSString>(0);
            }
        }

        public string GetSelectedAccount()
        {
            return SelectedEmail;
        }

        public bool GetUseNonCachedDriveType()
        {
            return false;
        }
        
        public void SetDriveType(bool pIsFixed, bool pUseNonCache)
        {
        }
        
        public void SetDriveTypeOptionEnabled(bool pEnabled)
        {
        }

        public void SetValidationStatus(GUIValidationStatus eValidStatus)
        {
            SetValidation(eValidStatus);
        }
        
        void SetValidation(GUIValidationStatus pValue)
        {
            // Every indicator is hidden and the form marked invalid first, so at most one
            // indicator shows after the switch.
            imgInValid.Hidden = true;
            imgValid.Hidden = true;
            prgBusy.Hidden = true;
            FormValid = false;

            switch (pValue)
            {
                case GUIValidationStatus.Invalid:
                    imgInValid.Hidden = false;
                    break;
                case GUIValidationStatus.Validating:
                    prgBusy.Hidden = false;
                    break;
                case GUIValidationStatus.Valid:
                    imgValid.Hidden = false;
                    FormValid = true;
                    break;
                // Unknown, or any other status, leaves all indicators hidden and the form invalid.
                default:
                    break;
            }

            // Only Valid enables the button; Invalid, Validating and Unknown all disable it.
            if (FormValid)
            {
                BtnEnabled = true;
            }
            else
            {
                BtnEnabled = false;
            }
        }

        [Outlet]
        AppKit.NSArrayController AccountsArrayController { get; set; }

        [Outlet]
        AppKit.NSImageView imgInValid { get; set; }

        [Outlet]
        AppKit.NSImageView imgValid { get; set; }

        [Outlet]
        AppKit.NSProgressIndicator prgBusy { get; set; }
        [Outlet]
        AppKit.NSView vwOk { get; set; }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // After SetAccounts, arrAccounts and _arrAccounts name the same array.
                this.SafeDispose(_strFileserverLabel, _strSelectedEmail, _arrAccounts, arrAccounts);
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Typed view of the base window; the cast throws if the loaded window is not a
        /// CreateWorkspace.
        /// </summary>
        public new CreateWorkspace Window
        {
            get { return (CreateWorkspace)base.Window; }
        }
        #region Actions
        [Action("btnPurchaseClicked:")]
        void btnPurchaseClicked(Foundation.NSObject sender)
        {
            if (okClicked != null)
            {
                // The mount directory is computed from the label at click time, so it matches the
                // label passed alongside it.
                okClicked(SelectedEmail, FileserverLabel, IO.Filesystem.Filesystem.Instance.GetMountDir(FileserverLabel));
            }

        }
        #endregion
        /// <summary>
        /// Disposes and nulls the accounts array controller and each validation indicator outlet.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (AccountsArrayController != null)
            {
                AccountsArrayController.Dispose();
                AccountsArrayController = null;
            }
            if (imgValid != null)
            {
                imgValid.Dispose();
                imgValid = null;
            }
            if (imgInValid != null)
            {
                imgInValid.Dispose();
                imgInValid = null;
            }
            if (prgBusy != null)
            {
                prgBusy.Dispose();
                prgBusy = null;
            }
        }
    }
}
