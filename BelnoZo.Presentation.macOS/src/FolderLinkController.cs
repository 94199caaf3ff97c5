/*
 * Describes a window for setting up a folder link: who receives it, a message, whether to notify
 * the sender, how many days the link lasts, how many downloads it allows, password protection and
 * whether changes are allowed. The controller keeps that form state in properties exported to
 * Objective-C. Each setter raises will-change and did-change notifications so bound window
 * controls stay in step. The interface's Set and Get methods convert between .NET values and these
 * NSString or 0/1 int properties, always going through the property setters. The setters for day
 * and download counts reject text that is not a number and fall back to 7. The OK and Cancel
 * button actions are forwarded to the okClicked and cancelClicked events.
 */
using System;

using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Register exposes the class to the Objective-C runtime under the name FolderLink, so a nib
	/// whose window names that class creates an instance of this type.
	/// </summary>
	[Register ("FolderLink")]
	public class FolderLink : NSWindow
	{
		/// <summary>
		/// Used when the runtime wraps an existing native window handle.
		/// </summary>
		public FolderLink (IntPtr handle) : base (handle)
		{
		}
		
		/// <summary>
		/// Called when the window is unarchived from the nib; the Export name lets the Objective-C
		/// side invoke this constructor.
		/// </summary>
		[Export ("initWithCoder:")]
		public FolderLink (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
	}
    public partial class FolderLinkController : BaseWindowController, IFolderLink
    {
		/// <summary>
		/// Checkbox states are held as ints, 1 for on and 0 for off, because they are exposed as
		/// numbers; the Get methods treat only 1 as checked, so a stored 2 reads as false.
		/// </summary>
		private int _intNotifyMe = 0;
		private int _intExpireChecked = 0;
		private int _intMaxDownloadsChecked = 0;
		private int _intPasswordProtectChecked = 0;
		private int _intAllowChanges = 0;

		private NSString _strFolderName = new NSString();
		private NSString _strTo = new NSString();
		/// <summary>
		/// The counts start as the text 7, the same value the getters and the setters' validation
		/// fall back to.
		/// </summary>
		private NSString _strExpiryDays = new NSString("7");
		private NSString _strNumberOfDownloads = new NSString("7");
		private NSString _strPassword = new NSString();
		private NSAttributedString _strMessage = new NSAttributedString();

		public FolderLinkController (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public FolderLinkController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Passes the nib name FolderLink to BaseWindowController; it must match the nib that holds
		/// this window.
		/// </summary>
		public FolderLinkController () : base ("FolderLink")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

#pragma warning restore 1591

        #region -= IFolderLink =-

        public event ClickEventHandler okClicked;

		public event ClickEventHandler cancelClicked;

		/// <summary>
		/// Wraps the text in a fresh NSString and assigns it through the property, so the old
		/// string is disposed and observers are notified.
		/// </summary>
		public void SetFolderName (string pValue)
		{
            FolderName = new NSString(pValue);
		}

		public void SetTo (string pValue)
		{
			To = new NSString(pValue);
		}

		/// <summary>
		/// Checks for null because the To setter accepts null, so a cleared field returns an empty
		/// string instead.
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

		/// <summary>
		/// Returns only the plain text of the attributed message, without its formatting.
		/// </summary>
		public string GetMessage ()
		{
			if (Message != null)
				return Message.Value;
		    return string.Empty;
		}

        /// <summary>
        /// Maps the flag to the 1/0 form that the bound property stores; GetNotifyMe reverses it.
        /// </summary>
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
            ExpireChecked = (pValue == true) ? 1 : 0; ;
		}

		public bool GetExpireChecked ()
		{
			return (ExpireChecked == 1);
		}

		public void SetForceFolderLinkExpiry(bool pValue)
		{
		}

		/// <summary>
		/// Stored as text, and the ExpiryDays setter re-parses it; there is no range check, so 0 or
		/// -3 is kept unchanged.
		/// </summary>
		public void SetNumberOfDaysAvailable (int pValue)
		{
            ExpiryDays = new NSString(pValue.ToString());
		}

		/// <summary>
		/// The setter stores only text that parses as an int, so in practice a failure here comes
		/// from a null ExpiryDays; any exception yields the default 7.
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

		/// <summary>
		/// Falls back to 7 on any exception in the same way as GetNumberOfDaysAvailable, for
		/// example when NumberOfDownloads is null.
		/// </summary>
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

		public void SetHasWriteAccess (bool pValue)
		{
		}

		public void SetAllowChangesChecked (bool pValue)
		{
			AllowChangesChecked = (pValue == true) ? 1 : 0;
		}

		public bool GetAllowChangesChecked ()
		{
			return (AllowChangesChecked == 1);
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

        #endregion

#pragma warning disable 1591
		#region -= Binding Values =-

        /// <summary>
        /// Exported under the key foldername for key-value coding; the key passed to
        /// WillChangeValue and DidChangeValue must match it, or bound controls will not refresh.
        /// </summary>
        [Export ("foldername")]
        public NSString FolderName
		{
			get
			{
                return _strFolderName;
			}
			set
			{
                // Assigning the value already held does nothing: no notification fires and the
                // current string is not disposed.
                if (value != _strFolderName)
				{
                    // The notifications bracket the swap, so observers see the old value before it
                    // and the new value after it.
                    this.WillChangeValue("foldername");
                    // The controller owns its backing string and disposes the previous one when it
                    // is replaced; this is why the Set methods pass a new NSString each time.
                    if (_strFolderName != null)
                        _strFolderName.Dispose();
                    _strFolderName = value;
                    this.DidChangeValue("foldername");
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
                        // Text that is not a whole number, such as abc, 3.5 or a value beyond int
                        // range, is rejected. The property is then re-assigned the text 7 through
                        // its own setter, which raises a nested notification pair. A validation
                        // message is shown through the SetMessage overload that takes a message
                        // code.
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
						// Null is stored as it is; the Get method then falls back to 7.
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
						// A message longer than 5000 characters is cut by assigning, through this
						// setter again, a new plain attributed string of its first 5000
						// characters. For example, 6200 characters become 5000 and the text
						// attributes are dropped, while exactly 5000 is kept.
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
        /// The key here is notifymechecked, and the notification calls below use the same key.
        /// </summary>
        [Export("notifymechecked")]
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
                    this.WillChangeValue("notifymechecked");
					_intNotifyMe = value;
					this.DidChangeValue("notifymechecked");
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
                        // Validates the same way as ExpiryDays: a non-integer entry resets the
                        // field to 7 and shows the downloads validation message.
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
                        // Null is kept, and GetNumberOfDownloads then returns 7.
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

		[Export("allowchangeschecked")]
		public int AllowChangesChecked
		{
			get
			{
				return _intAllowChanges;
			}
			set
			{
				if (value != _intAllowChanges)
				{
					this.WillChangeValue("allowchangeschecked");
					_intAllowChanges = value;
					this.DidChangeValue("allowchangeschecked");
				}
			}

		}

		#endregion
#pragma warning restore 1591

		/// <summary>
		/// When disposing explicitly, hands the owned backing strings to SafeDispose before the
		/// base controller is disposed.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
				this.SafeDispose(_strFolderName, _strTo, _strMessage, _strExpiryDays, _strNumberOfDownloads,
								_strPassword);

			base.Dispose (disposing);
		}

		/// <summary>
		/// Hides the base Window property to return the window typed as FolderLink; the cast throws
		/// if the nib's window is of another class.
		/// </summary>
		public new FolderLink Window
		{
			get { return (FolderLink) base.Window; }
		}

        #region -= Button click methods =-

		/// <summary>
		/// Bound to the OK button through the btnOKClicked: action declared in the designer part.
		/// It raises okClicked only when a handler is attached, because invoking an event with no
		/// handlers would throw.
		/// </summary>
		partial void btnOKClicked (NSObject sender)
		{
			if (okClicked != null)
				okClicked();
		}

		/// <summary>
		/// Works like btnOKClicked for the Cancel button and raises cancelClicked.
		/// </summary>
		partial void btnCancelClicked (NSObject sender)
		{
			if (cancelClicked != null)
				cancelClicked();
		}
        #endregion
    }
}
