using System;
using Foundation;
using BelnoZo.Presentation.Interfaces;
using System.IO;
using BelnoZo.Presentation.Helper;
using Presentation.Extensions.MonoMac;

namespace BelnoZo.Presentation.macOS
{
	[Register ("InviteNewGuestController")]
	public class InviteNewGuestController : BaseWindowController, IInviteNewGuest
	{
		public event ClickEventHandler okClicked;
		public event ClickEventHandler cancelClicked;

		private NSString _path;
		private NSString _strWorkspaceLabel = new NSString();
		private NSString _strTo = new NSString();
		private NSString _strMessage = new NSString();

		private bool _blnReadOnly = true;
		private bool _blnEmail2Folder;
		private bool _blnAllowInvite;
		private bool _blnAllowFolderLink;
		private bool _blnAllowWidget;
		private bool _blnCanChangeReadOnly;
		private bool _blnCanChangeEmail2Folder;
		private bool _blnCanChangeAllowFolderLink;
		private bool _blnCanChangeAllowWidget;
		private bool _blnCanChangeAllowInvite;

		#region Constructors

		// Called when created from unmanaged code
		public InviteNewGuestController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public InviteNewGuestController (NSCoder coder) : base (coder)
		{
		}
		
		public InviteNewGuestController() : base("InviteNewGuest")
		{
		}

		#endregion

		#region Implementation IForm, IInviteNewGuest
	
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
		
		public void SetFileserverLabel(string pValue)
		{
			WorkspaceLabel = new NSString(pValue);
		}

		public void SetTo(string pValue)
		{
			To = new NSString(pValue);
		}

		public string GetTo()
		{
			return To;
		}

		public void SetMessage(string pValue)
		{
			Message = new NSString(pValue);
		}

		public string GetMessage()
		{
			return Message;
		}

		public void SetDefaultMessage(string pWorkspaceLabel, string pAccountName, bool isFolder)
		{
			Message = new NSString(String.Format(isFolder ? BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.InviteNewGuest_txtFolderMessage : BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.InviteNewGuest_txtDefaultMessage, pWorkspaceLabel, pAccountName));
		}
		
		public void setReadOnly(bool pValue)
		{
			ReadOnly = pValue;
		}
		
		public void setEmail2Folder(bool pValue)
		{
			Email2Folder = pValue;
		}
		
		public void setAllowInvite(bool pValue)
		{
			AllowInvite = pValue;
		}
		
		public void setAllowFolderLink(bool pValue)
		{
			AllowFolderLink = pValue;
		}
		
		public void setAllowWidget(bool pValue)
		{
			AllowWidget = pValue;
		}

		public bool getReadOnly()
		{
			return ReadOnly;
		}

		public bool getEmail2Folder()
		{
			return Email2Folder;
		}

		public bool getAllowInvite()
		{
			return AllowInvite;
		}

		public bool getAllowFolderLink()
		{
			return AllowFolderLink;
		}

		public bool getAllowWidget()
		{
			return AllowWidget;
		}

		public void setCanChangeReadOnly(bool pValue)
		{
			CanChangeReadOnly = pValue;
		}
		
		public void setCanChangeEmail2Folder(bool pValue)
		{
			CanChangeEmail2Folder = pValue;
		}
		
		public void setCanChangeAllowInvite(bool pValue)
		{
			CanChangeAllowInvite = pValue;
		}
		
		public void setCanChangeAllowFolderLink(bool pValue)
		{
			CanChangeAllowFolderLink = pValue;
		}
		
		public void setCanChangeAllowWidget(bool pValue)
		{
			CanChangeAllowWidget = pValue;
		}

		public void SetFolderPath(string pPath)
		{
			Path = new NSString(pPath);
		}

		public void SetAutoCompleteEntry(string pDisplayName, string[] pKeyWords)
		{
		}

		public void RemoveAutoCompleteEntry(string pDisplayName)
		{
		}

        public void setHideEmail2FolderSettings(bool pValue)
		{
		}

        public void setHideAllowInviteSettings(bool pValue)
        {
        }

        public void setHideAllowWidgetSettings(bool pValue)
        {
        }

		public void ClearAutoCompleteEntries ()
		{
		}

		#endregion

		#region Properies

		[Export ("path")]
		public NSString Path {
			get {
				return _path;
			}
			set {
				if (_path != value) {
					WillChangeValue("path");
					if (null != _path) 
					{
						_path.Dispose();
					}
					
					_path = value;
					DidChangeValue("path");
				}
			}
		}

		[Export ("workspacelabel")]
		public NSString WorkspaceLabel {
			get {
				return _strWorkspaceLabel;
			}
			set {
				if (_strWorkspaceLabel != value) {
					WillChangeValue("workspacelabel");
					if (null != _strWorkspaceLabel) 
					{
						_strWorkspaceLabel.Dispose();
					}
					
					_strWorkspaceLabel = value;
					DidChangeValue("workspacelabel");
				}
            }
		}

		[Export ("to")]
		public NSString To {
			get {
				return _strTo;
			}
			set {
				if (_strTo != value) {
					WillChangeValue("to");
					if (null != _strTo) 
					{
						_strTo.Dispose();
					}
					
					_strTo = value;
					DidChangeValue("to");
				}
            }
		}

		[Export ("message")]
		public NSString Message {
			get {
                return _strMessage;
			}
			set {
				if (_strMessage != value) {
					WillChangeValue("message");
					if (null != _strMessage)
					{
						_strMessage.Dispose();
					}

					if (null != value) 
					{
						_strMessage = value;
						if (value.Length > 300) {
							Message = new NSString(_strMessage.ToString().Substring(0, 300));
						}
					} else 
					{
						_strMessage = null;
					}
					
					DidChangeValue("message");
				}
            }
		}
		
		[Export ("readOnly")]
		public bool ReadOnly {
			get {
				return _blnReadOnly;
			}
			set {
				WillChangeValue("readOnly");
				_blnReadOnly = value;
				DidChangeValue("readOnly");
			}
		}
		
		[Export ("email2Folder")]
		public bool Email2Folder {
			get {
				return _blnEmail2Folder;
			}
			set {
				WillChangeValue("email2Folder");
				_blnEmail2Folder = value;
				DidChangeValue("email2Folder");
			}
		}
		
		[Export ("allowInvite")]
		public bool AllowInvite {
			get {
				return _blnAllowInvite;
			}
			set {
				WillChangeValue("allowInvite");
				_blnAllowInvite = value;
				DidChangeValue("allowInvite");
			}
		}
		
		[Export ("allowFolderLink")]
		public bool AllowFolderLink {
			get {
				return _blnAllowFolderLink;
			}
			set {
				WillChangeValue("allowFolderLink");
				_blnAllowFolderLink = value;
				DidChangeValue("allowFolderLink");
			}
		}
		
		[Export ("allowWidget")]
		public bool AllowWidget {
			get {
				return _blnAllowWidget;
			}
			set {
				WillChangeValue("allowWidget");
				_blnAllowWidget = value;
				DidChangeValue("allowWidget");
			}
		}
		
		[Export ("canChangeReadOnly")]
		public bool CanChangeReadOnly {
			get {
				return _blnCanChangeReadOnly;
			}
			set {
				WillChangeValue("canChangeReadOnly");
				_blnCanChangeReadOnly = value;
				DidChangeValue("canChangeReadOnly");
			}
		}

		[Export ("canChangeEmail2Folder")]
		public bool CanChangeEmail2Folder {
			get {
				return _blnCanChangeEmail2Folder;
			}
			set {
				WillChangeValue("canChangeEmail2Folder");
				_blnCanChangeEmail2Folder = value;
				DidChangeValue("canChangeEmail2Folder");
			}
		}

		[Export ("canChangeAllowInvite")]
		public bool CanChangeAllowInvite {
			get {
				return _blnCanChangeAllowInvite;
			}
			set {
				WillChangeValue("canChangeAllowInvite");
				_blnCanChangeAllowInvite = value;
				DidChangeValue("canChangeAllowInvite");
			}
		}

		[Export ("canChangeAllowFolderLink")]
		public bool CanChangeAllowFolderLink {
			get {
				return _blnCanChangeAllowFolderLink;
			}
			set {
				WillChangeValue("canChangeAllowFolderLink");
				_blnCanChangeAllowFolderLink = value;
				DidChangeValue("canChangeAllowFolderLink");
			}
		}

		[Export ("canChangeAllowWidget")]
		public bool CanChangeAllowWidget {
			get {
				return _blnCanChangeAllowWidget;
			}
			set {
				WillChangeValue("canChangeAllowWidget");
				_blnCanChangeAllowWidget = value;
				DidChangeValue("canChangeAllowWidget");
			}
		}
		#endregion

		#region Helper
		protected override void Dispose(bool disposing)
		{
			// Clean-up code
			if (disposing)
			{
				ViewExtensions.SafeDispose(this, _strWorkspaceLabel, _strTo, _strMessage, _path);
			}

			// Pass "true" or "false" depending 
			// on if "Dispose" was called by the user
			// or by the Finalize.
			base.Dispose(disposing);
		}
		#endregion

		public new InviteNewGuest Window {
			get { return (InviteNewGuest)base.Window; }
		}

		#region Actions


		[Action ("btnCancelClicked:")]
		void CancelClicked (NSObject sender)
		{
			if (null != cancelClicked)
				cancelClicked();
		}

		[Action ("btnOKClicked:")]
		void OkClicked (NSObject sender)
		{
			if (null != okClicked)
				okClicked ();
		}
		#endregion

		#region Releasing designer outlets
		private void ReleaseDesignerOutlets ()
		{
		}
		#endregion
	}
}
