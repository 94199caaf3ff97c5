/*
 * Describes a window for sharing a file: who receives it, a message, whether to notify the sender,
 * expiry days, download limits, a password and an access type. The controller exposes this form
 * state as exported properties whose setters raise change notifications for bound controls. The
 * numeric setters fall back to 7 when given text that is not a number. The access type comes from
 * a non-editable combo box, which is filled when the nib wakes. Each item's index selects a key
 * from a parallel array, and that key is stored in AccessType. The allow-download checkbox is read
 * and written directly through its outlet, not through a property. The OK and Cancel actions raise
 * the matching events.
 */
using System;

using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Registered under PrideRia so that the nib's window is created as this type.
	/// </summary>
	[Register ("PrideRia")]
	public class PrideRia : NSWindow
	{
		public PrideRia (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public PrideRia (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}
    public partial class PrideRiaController : BaseWindowController, IPrideRia
    {
		/// <summary>
		/// Checkbox states are ints, 1 for on and 0 for off; the Get methods count only 1 as
		/// checked.
		/// </summary>
		private int _intNotifyMe = 0;
		private int _intExpireChecked = 0;
		private int _intMaxDownloadsChecked = 0;
		private int _intPasswordProtectChecked = 0;

        private NSString _strFileName = new NSString();
		private NSString _strTo = new NSString();
		private NSString _strExpiryDays = new NSString("7");
		private NSString _strNumberOfDownloads = new NSString("7");
		private NSString _strPassword = new NSString();
		private NSAttributedString _strMessage = new NSAttributedString();
		/// <summary>
		/// Defaults to ReadOnly, the key of the combo box's first item, which
		/// SetupAccessTypeComboBox selects at start.
		/// </summary>
		private NSString _strAccessType = new NSString("ReadOnly");

		/// <summary>
		/// Holds the access-type keys in the same order as the combo box items, so a selected index
		/// maps straight to its key.
		/// </summary>
		private string[] _lstAccessTypeKeys = new string[3];

		public PrideRiaController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public PrideRiaController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Passes the nib name PrideRia to BaseWindowController.
		/// </summary>
		public PrideRiaController () : base ("PrideRia")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
            // Runs after base.AwakeFromNib, when the cbAccessType outlet is connected and can be
            // filled.
            SetupAccessTypeComboBox();
		}

        private void SetupAccessTypeComboBox() {
            // Clearing first means that running the setup again does not add the three items
            // twice.
            cbAccessType.RemoveAll();
			_lstAccessTypeKeys[0] = "ReadOnly";
			_lstAccessTypeKeys[1] = "ReadWrite";
			_lstAccessTypeKeys[2] = "PreviewOnly";
            // The display strings come from localized resources and are inserted at indexes 0 to 2
            // to line up with the key array; index 2 shows the view-only text but maps to the key
            // PreviewOnly.
            cbAccessType.Insert(new NSString(BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.Prideria_AccessReadOnly), 0);
			cbAccessType.Insert(new NSString(BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.Prideria_AccessReadWrite), 1);
			cbAccessType.Insert(new NSString(BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.Prideria_AccessViewOnly), 2);
			// The handler is attached before SelectItem, so selection changes, including any
			// raised by that call, update AccessType.
			cbAccessType.SelectionChanged += CbAccessType_SelectionChanged;
			// Because the combo box is not editable, the user can only pick a listed entry and
			// cannot type text that has no key.
			cbAccessType.Editable = false;
            cbAccessType.SelectItem(0);
		}

#pragma warning restore 1591

        #region -= IPrideRia =-

        public event ClickEventHandler okClicked;

		public event ClickEventHandler cancelClicked;

		/// <summary>
		/// Assigns a fresh NSString through the property, so the previous string is disposed and
		/// observers are notified.
		/// </summary>
		public void SetFileName (string pValue)
		{
            FileName = new NSString(pValue);
		}

		public void SetTo (string pValue)
		{
			To = new NSString(pValue);
		}

		/// <summary>
		/// Checks for null because the To setter accepts null; a cleared field returns an empty
		/// string.
		/// </summary>
		public string GetTo ()
		{
			if (To != null)
				return (string)To;
            return string.Empty;
		}

		public void SetMessage (string pValue)
		{
			Message = new NSAttributedString(pValue);
		}

		public string GetMessage ()
		{
			if (Message != null)
				return Message.Value;
            return string.Empty;
		}

        public void SetNotifyMe(bool pValue)
        {
            NotifyMe = pValue ? 1 : 0;
        }

        public bool GetNotifyMe()
        {
            return (NotifyMe == 1);
        }

		public void SetExpireChecked (bool pValue)
		{
            ExpireChecked = (pValue == true) ? 1 : 0;
		}

		public bool GetExpireChecked ()
		{
			return (ExpireChecked == 1);
		}

		public void SetForcePrideRiaExpiry(bool pValue)
		{
		}

		public void SetNumberOfDaysAvailable (int pValue)
		{
            ExpiryDays = new NSString(pValue.ToString());
		}

		/// <summary>
		/// Stored text always parses unless it is null, so the fallback to 7 covers a null
		/// ExpiryDays.
		/// </summary>
		public int GetNumberOfDaysAvailable ()
		{
			try
			{
                return int.Parse((string)ExpiryDays);
			}
			catch 
			{
				return 7;
			}
		}

		public void SetNumberOfDownloads (int pValue)
		{
            NumberOfDownloads = new NSString(pValue.ToString());
		}

		public int GetNumberOfDownloads ()
		{
			try
			{
                return int.Parse((string)NumberOfDownloads);
			}
			catch 
			{
				return 7;
			}
		}

		public void SetMaxDownloadsChecked (bool pValue)
		{
            MaxDownloadsChecked = (pValue == true) ? 1 : 0;
		}

		public bool GetMaxDownloadsChecked ()
		{
			return (MaxDownloadsChecked == 1);
		}

		public void SetPasswordProtectChecked (bool pValue)
		{
            PasswordProtectChecked = (pValue == true) ? 1 : 0;
		}

		public bool GetPasswordProtectChecked ()
		{
			return (PasswordProtectChecked == 1);
		}

		public void SetPassword (string pValue)
		{
			Password = new NSString(pValue);
		}

		public string GetPassword ()
		{
			return (string) Password;
		}

		public void SetMaxDaysAvailable (int pValue)
		{
		}

        public void SetAutoCompleteEntry(string pDisplayName, string[] pKeyWords)
        {
        }

        public void RemoveAutoCompleteEntry(string pDisplayName)
        {
        }

        public void ClearAutoCompleteEntries()
        {
        }

        public void SetAllowDownload(bool pAllowDownload)
        {
            // Sets the checkbox outlet directly, so the nib must be loaded first; On means
            // downloading is allowed.
            allowDownloadingCheckBox.State = (pAllowDownload == true) ? NSCellStateValue.On : NSCellStateValue.Off;
        }

        public bool GetAllowDownload()
        {
            return (allowDownloadingCheckBox.State == NSCellStateValue.On);
        }

        /// <summary>
        /// Enables or disables the checkbox without changing whether it is checked.
        /// </summary>
        public void SetEnableAllowDownload(bool pEnableAllowDownload)
        {
            allowDownloadingCheckBox.Enabled = pEnableAllowDownload;
        }

		/// <summary>
		/// Any text is accepted; this method neither checks it against the three keys nor moves the
		/// combo box selection.
		/// </summary>
		public void SetAccessType(string pAccessType)
		{
            AccessType = new NSString(pAccessType);
		}

        public string GetAccessType()
		{
			return (string) AccessType;
		}
        #endregion

#pragma warning disable 1591
		#region -= Binding Values =-

        /// <summary>
        /// Exported under the key filename; the same key is used in the change notifications below.
        /// </summary>
        [Export ("filename")]
        public NSString FileName
		{
			get
			{
                return _strFileName;
			}
			set
			{
                if (value != _strFileName)
				{
                    this.WillChangeValue("filename");
                    // Disposes the previous string it owns before storing the new one.
                    if (_strFileName != null)
                        _strFileName.Dispose();
                    _strFileName = value;
                    this.DidChangeValue("filename");
				}
			}
		}

        [Export ("expirydays")]
        public NSString ExpiryDays
		{
			get
			{
				return _strExpiryDays;
			}
			set
			{
				if (value != _strExpiryDays)
				{
                    int intNumberOfDays;
                    this.WillChangeValue("expirydays");
					if (_strExpiryDays != null)
						_strExpiryDays.Dispose();

					if (value != null)
					{
                        // Rejects text that is not an int, such as 1.5 or 99999999999, by
                        // re-assigning 7 through this setter and showing the expiry validation
                        // message.
                        if (int.TryParse((string)value, out intNumberOfDays))
						{
							_strExpiryDays = value;
						}
						else
						{
                            ExpiryDays = new NSString("7");
							SetMessage(GUIMessageCode.PrideRiaExpiryDaysValidate,
										GUIKnightRiderType.None);
						}
					}
					else
					{
						// A null value is stored, and GetNumberOfDaysAvailable then returns 7.
						_strExpiryDays = null;
					}
					this.DidChangeValue("expirydays");
				}
			}
		}

        [Export("to")]
        public NSString To
		{
			get
			{
				return _strTo;
			}
			set
			{
				if (value != _strTo)
				{
                    this.WillChangeValue("to");
					if (_strTo != null)
						_strTo.Dispose();
					_strTo = value;
					this.DidChangeValue("to");
				}
			}
		}
        [Export("message")]
        public NSAttributedString Message
		{
			get
			{
				return _strMessage;
			}
			set
			{
				if (value != _strMessage)
				{
                    this.WillChangeValue("message");
					if (_strMessage != null)
						_strMessage.Dispose();

					if (value != null)
					{
						_strMessage = value;
						// A message over 5000 characters is replaced, through this setter, by a
						// plain attributed string of its first 5000 characters. For example, 5001
						// characters become 5000 and the attributes are lost.
						if (value.Length > 5000)
						{
							string strTruncMessage = Message.Value;
							Message = new NSAttributedString(strTruncMessage.Substring(0, 5000));
						}
					}
					else
					{
						_strMessage = null;
					}
                    this.DidChangeValue("message");
				}
			}
		}

        /// <summary>
        /// Exported as notifyme, the same key that the notification calls use.
        /// </summary>
        [Export("notifyme")]
        public int NotifyMe
		{
			get
			{
				return _intNotifyMe;
			}
			set
			{
				if (value != _intNotifyMe)
				{
                    this.WillChangeValue("notifyme");
					_intNotifyMe = value;
					this.DidChangeValue("notifyme");
				}
			}
		}

        [Export("expirechecked")]
        public int ExpireChecked
        {
            get
            {
                return _intExpireChecked;
            }
            set
            {
                if (value != _intExpireChecked)
                {
                    this.WillChangeValue("expirechecked");
                    _intExpireChecked = value;
                    this.DidChangeValue("expirechecked");
                }
            }
        }

        [Export("maxdownloadschecked")]
        public int MaxDownloadsChecked
        {
            get
            {
                return _intMaxDownloadsChecked;
            }
            set
            {
                if (value != _intMaxDownloadsChecked)
                {
                    this.WillChangeValue("maxdownloadschecked");
                    _intMaxDownloadsChecked = value;
                    this.DidChangeValue("maxdownloadschecked");
                }
            }
        }

        [Export("numberofdownloads")]
        public NSString NumberOfDownloads
        {
            get
            {
                return _strNumberOfDownloads;
            }
            set
            {
                if (value != _strNumberOfDownloads)
                {
                    int intNumberOfDownloads;
                    this.WillChangeValue("numberofdownloads");
                    if (_strNumberOfDownloads != null)
                        _strNumberOfDownloads.Dispose();
                    if (value != null)
                    {
                        // A non-integer count resets the field to 7 and shows the downloads
                        // validation message.
                        if (Int32.TryParse((string)value, out intNumberOfDownloads))
                        {
                            _strNumberOfDownloads = value;
                        }
                        else
                        {
                            NumberOfDownloads = new NSString("7");
                            SetMessage(GUIMessageCode.PrideRiaDownloadsValidate,
                                        GUIKnightRiderType.None);
                        }
                    }
                    else
                    {
                        _strNumberOfDownloads = null;
                    }
                    this.DidChangeValue("numberofdownloads");
                }
            }
        }

        [Export("passwordprotectchecked")]
        public int PasswordProtectChecked
        {
            get
            {
                return _intPasswordProtectChecked;
            }
            set
            {
                if (value != _intPasswordProtectChecked)
                {
                    this.WillChangeValue("passwordprotectchecked");
                    _intPasswordProtectChecked = value;
                    this.DidChangeValue("passwordprotectchecked");
                }
            }

        }

        [Export("password")]
        public NSString Password
        {
            get
            {
                return _strPassword;
            }
            set
            {
                if (value != _strPassword)
                {
                    this.WillChangeValue("password");
                    if (_strPassword != null)
                        _strPassword.Dispose();
                    _strPassword = value;
                    this.DidChangeValue("password");
                }
            }

        }

		/// <summary>
		/// Exported as accesstype; it is set by the combo box handler and by SetAccessType.
		/// </summary>
		[Export("accesstype")]
		public NSString AccessType
		{
			get
			{
				return _strAccessType;
			}
			set
			{
				if (value != _strAccessType)
				{
					this.WillChangeValue("accesstype");
					// The previous access-type string is disposed when it is replaced.
					if (_strAccessType != null)
						_strAccessType.Dispose();
					_strAccessType = value;
					this.DidChangeValue("accesstype");
				}
			}

		}

		#endregion
#pragma warning restore 1591

        #region Private methods

        private void CbAccessType_SelectionChanged(object sender, EventArgs e)
        {
			// SelectedIndex picks the key from the parallel array, so index 1 gives ReadWrite. The
			// string becomes a new NSString and is stored through AccessType, so observers are
			// notified.
			var value = _lstAccessTypeKeys[cbAccessType.SelectedIndex];
            AccessType = (NSString)value;
		}

		#endregion

		/// <summary>
		/// When disposing explicitly, hands the owned backing strings to SafeDispose before the
		/// base controller is disposed.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
                this.SafeDispose(_strFileName, _strTo, _strMessage, _strExpiryDays, _strNumberOfDownloads,
                                _strPassword);

			base.Dispose (disposing);
		}

		/// <summary>
		/// Hides the base property to return the window typed as PrideRia; the cast throws if the
		/// nib's window is another class.
		/// </summary>
		public new PrideRia Window
		{
			get { return (PrideRia) base.Window; }
		}

        #region -= Button click methods =-

		/// <summary>
		/// Bound to the OK button by the btnOKClicked: action in the designer part; it raises
		/// okClicked only when a handler is attached.
		/// </summary>
		partial void btnOKClicked (NSObject sender)
		{
			if (okClicked != null)
            okClicked();
		}

		/// <summary>
		/// Raises cancelClicked for the Cancel button when a handler is attached.
		/// </summary>
		partial void btnCancelClicked (NSObject sender)
		{
			if (cancelClicked != null)
			cancelClicked();
		}
        #endregion
    }
}
