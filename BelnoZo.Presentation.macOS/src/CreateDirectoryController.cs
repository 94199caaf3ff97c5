/*
 * Drives a window where the user either creates a new vault or syncs an existing one for a chosen
 * account. A presenter fills the account and vault combo boxes through SetLoggedOnEmails and
 * SetAvailableVaults. It reads the choices back through AccountEmail, VaultLabel and
 * NewVaultLabel, and sets ValidationStatus to enable or disable the OK button. UseExisting is the
 * switch behind both radio buttons and both panes, and AllowWorkspaceCreation can force it. The
 * new-vault label is a key-value-observed string bound in the nib, each non-null assignment raises
 * vaultLabelChanged, and the OK button raises createClicked.
 */
using AppKit;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
namespace BelnoZo.Presentation.macOS
{
    using BelnoZo.Presentation.Interfaces;
    using BelnoZo.Presentation.Interfaces.Properties;
    using ErrorHandling.Interface;
    [Register("CreateDirectoryController")]
    public class CreateDirectoryController : BaseWindowController, ICreateDirectory
    {
        /// <summary>
        /// Last status pushed by the presenter; the property touches the OK button only when this
        /// value changes.
        /// </summary>
        GUIValidationStatus _validationStatus;

        bool _allowWorkspaceCreation;
        /// <summary>
        /// Starts false, which matches AwakeFromNib clearing the use-existing radio and hiding its
        /// pane.
        /// </summary>
        bool _blUseExisting;
        /// <summary>
        /// Starts as an empty, non-null string; NewVaultLabel's setter writes only while this is
        /// non-null.
        /// </summary>
        NSString _strFileserverLabel = new NSString();
        #region Constructors
        public CreateDirectoryController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CreateDirectoryController(NSCoder coder) : base(coder)
        {
        }

        public CreateDirectoryController() : base("CreateDirectory")
        {
        }
        #endregion
        /// <summary>
        /// Runs after the nib's outlets are connected, so labels and radio state can be set here;
        /// the use-existing pane starts hidden to match UseExisting being false.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            LblNew.StringValue = LocalizedStrings.CreateWorkspace_gpbChooseLabel;
            LblExisting.StringValue = LocalizedStrings.CreateDirectory_SelectVault;
            lblSelectAccounts.StringValue = LocalizedStrings.CreateWorkspace_gpbSelectAccount;
            RadCreate.Title = LocalizedStrings.CreateDirectory_createNewVault;
            RadUseExisting.Title = LocalizedStrings.CreateDirectory_syncExistingVault;
            RadUseExisting.State = NSCellStateValue.Off;
            useExisting.Hidden = true;
        }

        public event ClickEventHandler createClicked;
        public event ChangedEventHandler vaultLabelChanged;

        public void SetLoggedOnEmails(IEnumerable<string> emails)
        {
            // Clears earlier entries so a repeated call replaces the list rather than appending to
            // it.
            AvailableAccounts.RemoveAll();

            foreach (var email in emails)
            {
                AvailableAccounts.Add((NSString)email);
            }

            // First throws on an empty sequence, so at least one email must be supplied; the
            // sequence is enumerated three times in this method.
            AvailableAccounts.StringValue = emails.First();
            // The account box is enabled only when there are several accounts and is disabled
            // when there are zero or one. For example, two emails set Enabled to true.
            AvailableAccounts.Enabled = emails.Count() > 1;
        }

        public void SetAvailableVaults(IEnumerable<string> labels)
        {
            AvailableVaults.RemoveAll();

            foreach (var item in labels)
            {
                AvailableVaults.Add((NSString)item);
            }

            // As with accounts, labels must hold at least one entry or First throws; the first
            // label becomes the shown selection.
            AvailableVaults.StringValue = labels.First();
        }

        /// <summary>
        /// Exported under this key so a nib binding can read and write the new-vault text through
        /// key-value coding.
        /// </summary>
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
                // The Will/DidChangeValue pair tells key-value observers, such as a bound text
                // field, that the value is being replaced.
                WillChangeValue("fileserverlabel");
                if (_strFileserverLabel != null)
                {
                    // The previous NSString is disposed before the new one is stored, so callers
                    // must not keep using an old value after assigning a new one.
                    _strFileserverLabel.Dispose();
                }
                _strFileserverLabel = value;
                DidChangeValue("fileserverlabel");
                // Assigning null still notifies the binding but raises no vaultLabelChanged.
                if (vaultLabelChanged != null && _strFileserverLabel != null)
                {
                    vaultLabelChanged();
                }
            }
        }

        public GUIValidationStatus ValidationStatus
        {
            get
            {
                return _validationStatus;
            }

            set
            {
                // Assigning the current status again does nothing; any status other than Valid,
                // for example Validating, disables OK.
                if (_validationStatus != value)
                {
                    _validationStatus = value;
                    BtnOk.Enabled = _validationStatus == GUIValidationStatus.Valid;
                }
            }
        }

        public bool AllowWorkspaceCreation
        {
            get
            {
                return _allowWorkspaceCreation;
            }

            set
            {
                _allowWorkspaceCreation = value;
                // True enables the create radio and switches to create mode; false disables it and
                // forces existing-vault mode, leaving sync as the only choice.
                if (_allowWorkspaceCreation)
                {
                    RadCreate.Enabled = true;
                    UseExisting = false;
                }
                else
                {
                    RadCreate.Enabled = false;
                    UseExisting = true;
                }
            }
        }

        public bool UseExisting
        {
            get
            {
                return _blUseExisting;
            }

            set
            {
                // Assigning the current value is ignored, so no UI update happens.
                if (_blUseExisting != value)
                {
                    _blUseExisting = value;
                    // The outlets are null before the nib loads and after ReleaseDesignerOutlets;
                    // then only the field changes, and the panes follow again only on a later real
                    // change of value.
                    if (RadCreate != null)
                    {
                        // Radios and panes stay mutually exclusive: true turns the existing radio
                        // on, shows useExisting and hides CreateVault; false does the reverse.
                        RadCreate.State = _blUseExisting ? NSCellStateValue.Off : NSCellStateValue.On;
                        CreateVault.Hidden = _blUseExisting;
                        RadUseExisting.State = _blUseExisting ? NSCellStateValue.On : NSCellStateValue.Off;
                        useExisting.Hidden = !_blUseExisting;
                    }
                }
            }
        }

        public string VaultName { get; set; }

        public string VaultLabel
        {
            get
            {
                // Reads and writes the combo box's current text rather than a stored field.
                return AvailableVaults.StringValue;
            }
            set
            {
                AvailableVaults.StringValue = value;
            }
        }

        public string NewVaultLabel
        {
            get
            {
                // The implicit NSString-to-string conversion supplies the text; a null label reads
                // as an empty string.
                return FileserverLabel == null ? "" : FileserverLabel;
            }
            set
            {
                // Goes through FileserverLabel, so the old string is disposed and
                // vaultLabelChanged is raised.
                if (FileserverLabel != null)
                {
                    FileserverLabel = new NSString(value);
                }
            }
        }

        public string AccountEmail
        {
            get
            {
                return AvailableAccounts.StringValue;
            }
            set
            {
                AvailableAccounts.StringValue = value;
            }
        }

        public string DirectoryPath { get; set; }

        /// <summary>
        /// Outlets and the label are released only on an explicit dispose, not from the finalizer
        /// path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.SafeDispose(_strFileserverLabel);
                ReleaseDesignerOutlets();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Hides the base Window with a typed view; the cast throws if the loaded window is a
        /// different class.
        /// </summary>
        public new CreateDirectory Window
        {
            get { return (CreateDirectory)base.Window; }
        }

        [Outlet("availableAccounts")]
        NSComboBox AvailableAccounts { get; set; }

        [Outlet("availableVaults")]
        NSComboBox AvailableVaults { get; set; }

        [Outlet("btnOk")]
        NSButton BtnOk { get; set; }

        [Outlet("createVault")]
        NSView CreateVault { get; set; }

        [Outlet("lblExisisting")]
        NSTextField LblExisting { get; set; }

        [Outlet("lblNew")]
        NSTextField LblNew { get; set; }

        /// <summary>
        /// With no name given, this outlet is connected by its property name.
        /// </summary>
        [Outlet]
        NSTextField lblSelectAccounts { get; set; }

        [Outlet("radCreate")]
        NSButton RadCreate { get; set; }

        [Outlet("radUseExisting")]
        NSButton RadUseExisting { get; set; }

        [Outlet("useExisting")]
        NSView useExisting { get; set; }

        #region Actions
        /// <summary>
        /// Raises createClicked with no arguments; handlers read the chosen values back from the
        /// properties.
        /// </summary>
        [Action("btnOkClicked:")]
        void OkClicked(NSObject sender)
        {
            if (createClicked != null)
            {
                createClicked();
            }
        }

        [Action("radCreateClicked:")]
        void radCreateClicked(Foundation.NSObject sender)
        {
            // Both radio actions go through UseExisting so radios and panes update together.
            UseExisting = false;
        }

        [Action("radUseExistingClicked:")]
        void radUseExistingClicked(Foundation.NSObject sender)
        {
            UseExisting = true;
        }
        #endregion

        /// <summary>
        /// Disposes each connected outlet and nulls it; UseExisting checks RadCreate for null and
        /// then skips the UI.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (AvailableAccounts != null)
            {
                AvailableAccounts.Dispose();
                AvailableAccounts = null;
            }
            if (AvailableVaults != null)
            {
                AvailableVaults.Dispose();
                AvailableVaults = null;
            }
            if (BtnOk != null)
            {
                BtnOk.Dispose();
                BtnOk = null;
            }
            if (CreateVault != null)
            {
                CreateVault.Dispose();
                CreateVault = null;
            }
            if (LblExisting != null)
            {
                LblExisting.Dispose();
                LblExisting = null;
            }
            if (LblNew != null)
            {
                LblNew.Dispose();
                LblNew = null;
            }
            if (lblSelectAccounts != null)
            {
                lblSelectAccounts.Dispose();
                lblSelectAccounts = null;
            }
            if (RadCreate != null)
            {
                RadCreate.Dispose();
                RadCreate = null;
            }
            if (RadUseExisting != null)
            {
                RadUseExisting.Dispose();
                RadUseExisting = null;
            }
            if (useExisting != null)
            {
                useExisting.Dispose();
                useExisting = null;
            }
        }
    }
}
