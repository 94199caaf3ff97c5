/*
 * Backs a link-sharing dialog whose checkboxes, text fields and access-type combo box are bound by
 * KVO key to the exported properties, and reports the user's choices through two events. Each
 * setter wraps its change in WillChangeValue/DidChangeValue so bound controls refresh, and setting
 * Name also announces isfolder and notifymetext because both are computed from it. SetName must be
 * called before the combo box has any entries; selecting an entry then writes the matching key
 * from _lstAccessTypeKeys into AccessType. The copy button parses ExpiryDays and NumberOfDownloads
 * and passes -1 for each limit whose checkbox is off.
 */
using System;
using Foundation;
using AppKit;
using System.IO;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.macOS
{
	[Register ("GetLinkController")]
	public class GetLinkController : BaseWindowController, IGetLink, IForm
	{
		#region Private Variables
		private bool _blnNotifyMe;

		private bool _blnExpireChecked;
		private bool _blnMaxDownloadsChecked;
		private bool _blnPasswordProtectChecked;
		private bool _blnAllowChanges;
		private bool _blnRrequireUserIdentification;

		/// <summary>
		/// The defaults "7", "7" and "ReadOnly" are the starting values of the bound fields;
		/// "ReadOnly" is the key at index 0, which SelectItem(0) in SetupAccessTypeComboBox also
		/// selects, so the stored key and the visible entry start out in agreement.
		/// </summary>
		private NSString _strName = new NSString ();
		private NSString _strExpiryDays = new NSString ("7");
		private NSString _strNumberOfDownloads = new NSString ("7");
		private NSString _strPassword = new NSString ();
		private NSString _strAccessType = new NSString ("ReadOnly");

		/// <summary>
		/// Maps combo box positions to access-type keys; SetupAccessTypeComboBox fills all three
		/// slots even when only two entries are inserted.
		/// </summary>
		private string[] _lstAccessTypeKeys = new string[3];
		#endregion

		#region Constructors
		// Called when created from unmanaged code
		public GetLinkController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public GetLinkController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public GetLinkController () : base ("GetLink")
		{
		}
		#endregion

		//strongly typed window accessor
		public new GetLink Window {
			get {
				return (GetLink)base.Window;
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

		#region Public Events
		public event genericEventHandler<int, int, bool, string, string, bool> copyToClipboardClicked;

		public event genericEventHandler cancelClicked;
		#endregion

		#region Public Methods
		public void SetName (string pValue)
		{
			// Name is assigned before the combo box is built so that IsFolderLink already sees the
			// new path when it decides whether to add the third entry; once entries exist, later
			// calls leave the combo box as it was first built.
			this.Name = new NSString (pValue);
			if (this.cbAccessType.Count == 0) {
				SetupAccessTypeComboBox ();
			}
		}
		#endregion

		#region Private Methods
		private void SetupAccessTypeComboBox ()
		{

			// Clears any existing entries so the inserts below start at index 0 and positions line
			// up with _lstAccessTypeKeys.
			this.cbAccessType.RemoveAll ();
			_lstAccessTypeKeys [0] = "ReadOnly";
			_lstAccessTypeKeys [1] = "ReadWrite";
			_lstAccessTypeKeys [2] = "PreviewOnly";
			this.cbAccessType.Insert (new NSString (LocalizedStrings.Prideria_AccessReadOnly), 0);
			this.cbAccessType.Insert (new NSString (LocalizedStrings.Prideria_AccessReadWrite), 1);
			// Folder links offer only the first two access types; a prideria also gets the
			// view-only entry at index 2.
			if (!this.IsFolderLink) {
				this.cbAccessType.Insert (new NSString (LocalizedStrings.Prideria_AccessViewOnly), 2);
			}
			// Subscribes on every run of this method, so each run adds another handler to the
			// combo box.
			this.cbAccessType.SelectionChanged += new EventHandler (this.CbAccessType_SelectionChanged);
			this.cbAccessType.Editable = false;
			this.cbAccessType.SelectItem (0);
		}

		private void CbAccessType_SelectionChanged (object sender, EventArgs e)
		{
			// The selected position indexes the key table, e.g. position 1 gives "ReadWrite" and
			// position 2 gives "PreviewOnly".
			string accessType = _lstAccessTypeKeys [(int)this.cbAccessType.SelectedIndex];
			this.AccessType = (NSString)accessType;
		}
		#endregion

		#region Properties
		#region AllowChanges
		[Export ("allowchangeschecked")]
		public bool AllowChanges {
			get {
				return _blnAllowChanges;
			}
			[Export ("setAllowchangeschecked:")]
			set {
				// Notifications fire only on a real change, so re-binding the same value does not
				// refresh observers.
				if (value != _blnAllowChanges) {
					this.WillChangeValue ("allowchangeschecked");
					_blnAllowChanges = value;
					this.DidChangeValue ("allowchangeschecked");
				}
			}
		}
		#endregion

		#region ExpireChecked
		[Export ("expirechecked")]
		public bool ExpireChecked {
			get {
				return _blnExpireChecked;
			}
			[Export ("setExpirechecked:")]
			set {
				if (value != _blnExpireChecked) {
					this.WillChangeValue ("expirechecked");
					_blnExpireChecked = value;
					this.DidChangeValue ("expirechecked");
				}
			}
		}
		#endregion

		#region ExpiryDays
		[Export ("expirydays")]
		public NSString ExpiryDays {
			get {
				return _strExpiryDays;
			}
			[Export ("setExpirydays:")]
			set {
				if (value != _strExpiryDays) {
					this.WillChangeValue ("expirydays");
					// The replaced string is disposed before the new value is stored.
					if (_strExpiryDays != null) {
						_strExpiryDays.Dispose ();
					}
					if (value != null) {
						int i;
						// Only text that parses as an int is kept, e.g. "14" is stored as is,
						// while "two weeks" makes the setter call itself with "7" and show the
						// non-integer error message.
						if (int.TryParse (value, out i)) {
							_strExpiryDays = value;
						} else {
							this.ExpiryDays = new NSString ("7");
							this.SetMessage (GUIMessageCode.Prideria_ErrorNonIntegerField1, GUIKnightRiderType.Off);
						}
					} else {
						// A null value is allowed and stored as null.
						_strExpiryDays = null;
					}
					this.DidChangeValue ("expirydays");
				}
			}
		}
		#endregion

		#region IsFolderLink
		[Export ("isfolder")]
		public bool IsFolderLink {
			get {
				// An empty or null name is never a folder; otherwise the result comes from the
				// file system at each read, so it follows the disk rather than being cached.
				if (string.IsNullOrEmpty (this.Name))
					return false;
				return System.IO.Directory.Exists (this.Name);
			}
		}
		#endregion

		#region MaxDownloadsChecked
		[Export ("maxdownloadschecked")]
		public bool MaxDownloadsChecked {
			get {
				return _blnMaxDownloadsChecked;
			}
			[Export ("setMaxdownloadschecked:")]
			set {
				if (value != _blnMaxDownloadsChecked) {
					this.WillChangeValue ("maxdownloadschecked");
					_blnMaxDownloadsChecked = value;
					this.DidChangeValue ("maxdownloadschecked");
				}
			}
		}
		#endregion

		#region Name
		[Export ("name")]
		public NSString Name {
			get {
				return _strName;
			}
			[Export ("setName:")]
			set {
				if (value != _strName) {
					this.WillChangeValue ("name");
					// isfolder and notifymetext have no setters of their own, so observers learn
					// of their change only through these extra notifications around the Name
					// change.
					this.WillChangeValue ("isfolder");
					this.WillChangeValue ("notifymetext");
					if (_strName != null) {
						_strName.Dispose ();
					}
					_strName = value;
					this.DidChangeValue ("name");
					this.DidChangeValue ("isfolder");
					this.DidChangeValue ("notifymetext");
				}
			}
		}
		#endregion

		#region NotifyMe
		[Export ("notifymechecked")]
		public bool NotifyMe {
			get {
				return _blnNotifyMe;
			}
			[Export ("setNotifymechecked:")]
			set {
				if (value != _blnNotifyMe) {
					this.WillChangeValue ("notifymechecked");
					_blnNotifyMe = value;
					this.DidChangeValue ("notifymechecked");
				}
			}
		}
		#endregion

		#region NotifyMeText
		[Export ("notifymetext")]
		public NSString NotifyMeText {
			get {
				// A new localized NSString is built on each read, chosen by whether Name currently
				// points to a directory.
				if (this.IsFolderLink)
					return new NSString (LocalizedStrings.FolderLink_chkNotifyMe);
				else
					return new NSString (LocalizedStrings.PrideRia_chkNotifyMe);
			}
		}
		#endregion

		#region NumberOfDownloads
		[Export ("numberofdownloads")]
		public NSString NumberOfDownloads {
			get {
				return _strNumberOfDownloads;
			}
			[Export ("setNumberofdownloads:")]
			set {
				if (value != _strNumberOfDownloads) {
					this.WillChangeValue ("numberofdownloads");
					if (_strNumberOfDownloads != null) {
						_strNumberOfDownloads.Dispose ();
					}
					if (value != null) {
						int i;
						// Same rule as ExpiryDays: non-integer text is replaced by "7" through a
						// recursive set and a second error message code is shown.
						if (int.TryParse (value, out i)) {
							_strNumberOfDownloads = value;
						} else {
							this.NumberOfDownloads = new NSString ("7");
							this.SetMessage (GUIMessageCode.Prideria_ErrorNonIntegerField2, GUIKnightRiderType.Off);
						}
					} else {
						_strNumberOfDownloads = null;
					}
					this.DidChangeValue ("numberofdownloads");
				}
			}
		}
		#endregion

		#region Password
		[Export ("password")]
		public NSString Password {
			get {
				// While protection is off, readers get an empty string, but the stored password is
				// kept and reappears once the checkbox is turned back on.
				if (this.PasswordProtectChecked) {
					return _strPassword;
				} else {
					return new NSString ();
				}
			}
			[Export ("setPassword:")]
			set {
				if (value != _strPassword) {
					this.WillChangeValue ("password");
					if (_strPassword != null) {
						_strPassword.Dispose ();
					}
					_strPassword = value;
					this.DidChangeValue ("password");
				}
			}
		}
		#endregion

		#region PasswordProtectChecked
		[Export ("passwordprotectchecked")]
		public bool PasswordProtectChecked {
			get {
				return _blnPasswordProtectChecked;
			}
			[Export ("setPasswordprotectchecked:")]
			set {
				if (value != _blnPasswordProtectChecked) {
					this.WillChangeValue ("passwordprotectchecked");
					_blnPasswordProtectChecked = value;
					this.DidChangeValue ("passwordprotectchecked");
				}
			}
		}
		#endregion

		#region AccessType
		[Export ("accesstype")]
		public NSString AccessType {
			get {
				return _strAccessType;
			}
			[Export ("setAccesstype:")]
			set {
				if (value != _strAccessType) {
					this.WillChangeValue ("accesstype");
					if (_strAccessType != null) {
						_strAccessType.Dispose ();
					}
					_strAccessType = value;
					this.DidChangeValue ("accesstype");
				}
			}
		}
		#endregion

		#region RequireUserIdentification
		[Export ("requireUserIdentification")]
		public bool RequireUserIdentification {
			get {
				return _blnRrequireUserIdentification;
			}
			[Export ("setRequireUserIdentification:")]
			set {
				if (value != _blnRrequireUserIdentification) {
					this.WillChangeValue ("requireUserIdentification");
					_blnRrequireUserIdentification = value;
					this.DidChangeValue ("requireUserIdentification");
				}
			}
		}
		#endregion
		#endregion
		#region Dispose
		protected override void Dispose (bool disposing)
		{
			if(disposing)
			{
			// Releases the backing strings and the designer outlet only on an explicit dispose;
			// the base class then finishes its own teardown.
			this.SafeDispose(this._strName, this._strExpiryDays, this._strNumberOfDownloads, this._strPassword);
				this.ReleaseDesignerOutlets ();
			}
			base.Dispose (disposing);
		}
		#endregion

		#region Actions
		[Outlet]
		NSComboBox cbAccessType { get; set; }

		[Outlet ("allowDownloadingCheckBox")]
		NSButton allowDownloadingCheckBox { get; set; }

		[Action ("btnCancelClicked:")]
		void CancelClicked (NSObject sender)
		{
			if (this.cancelClicked != null) {
				this.cancelClicked ();
			}
		}

		[Action ("btnCopyToClipboardClicked:")]
		void CopyToClipboardClicked (NSObject sender)
		{
			int iDays, iDownloads;
			// The event is raised only when a handler is attached and both text fields parse as
			// integers, even for a limit whose checkbox is off; otherwise the click does nothing.
			// Example: ExpireChecked on with "7", MaxDownloadsChecked off gives 7 and -1 as the
			// first two arguments.
			if ((this.copyToClipboardClicked != null) && int.TryParse (this.ExpiryDays, out iDays) && int.TryParse (this.NumberOfDownloads, out iDownloads)) {
				this.copyToClipboardClicked (this.ExpireChecked ? iDays : -1,
				                             this.MaxDownloadsChecked ? iDownloads : -1,
				                             this.NotifyMe,
				                             this.PasswordProtectChecked ? this.Password.ToString () : "",
				                             this.AccessType,
				                             this.RequireUserIdentification);
			}
		}

		private void ReleaseDesignerOutlets ()
		{
			// Disposes the checkbox outlet and nulls it so a repeated call does not dispose it
			// twice.
			if (this.allowDownloadingCheckBox != null) {
				this.allowDownloadingCheckBox.Dispose ();
				this.allowDownloadingCheckBox = null;
			}
		}
		#endregion
	}
}
