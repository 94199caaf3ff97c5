/*
 * Backs a workspace properties window loaded from the "WorkspaceProperties" nib and implements
 * IWorkspaceProperties, so a presenter can fill and read its values through set and get methods.
 * Those methods wrap strings in new NSString objects and assign them to exported properties whose
 * change notifications update the bound controls. Most button actions raise parameterless events
 * for the presenter, while the data-location button runs an open panel and alert checks itself
 * before updating DataLocation. Drive-letter methods either do nothing here or map to MountPoint,
 * and Dispose releases the string wrappers and the sync interval list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppKit;
using Foundation;
using IO.Path;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using BelnoZo.Branding;
using ObjCRuntime;
using CoreGraphics;
using BelnoZo.Presentation.macOS;
using DaldeNor;

namespace BelnoZo.Presentation.macOS
{
	[Register("WorkspacePropertiesController")]
	public class WorkspacePropertiesController: BaseWindowController, IWorkspaceProperties
	{
		#region Private Variables
		private int _intAutoConnect;
		private bool _isDirectory;
		private bool _blnEnableResize;
		private bool _blnEnableCompact;
		private int _intNewDiskSize;
		private NSString _strSyncInterval = new NSString();
		private NSString _strWorkspaceLabel = new NSString();
		private NSString _strUserName = new NSString();
		private NSString _strDataLocation = new NSString();
		private NSString _strMountPoint = new NSString();
		private NSMutableArray _arrSyncIntervalValues = new NSMutableArray();
		#endregion

		#region Constructors
		public WorkspacePropertiesController (IntPtr handle) : base(handle) { }

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public WorkspacePropertiesController(NSCoder coder) : base(coder) { }

		// Call to load from the XIB/NIB file
		public WorkspacePropertiesController()
			: base("WorkspaceProperties") { }
		#endregion

		//strongly typed window accessor
		public new WorkspaceProperties Window
		{
			get { return (WorkspaceProperties)base.Window; }
		}

		[Outlet]
		private NSButton btnReindex { get; set; }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// Sets the reindex button's title from the localized strings once the base nib setup
			// has run.
			btnReindex.Title = LocalizedStrings.Vault_ResetIndex;
		}

		#region IWorkspaceProperties Members

		public event ClickEventHandler okClicked;

		public event ClickEventHandler synchronizeClicked;

		public event ClickEventHandler cancelClicked;

		public event ClickEventHandler resizeClicked;

		public event ClickEventHandler compactClicked;

		public event ClickEventHandler reindexClicked;

		public void setFileserverLabel(string pValue)
		{
			this.WorkspaceLabel = new NSString(pValue);
		}

		public void setUserName(string pValue)
		{
			this.UserName = new NSString(pValue);
		}

		public void setDataLocation(string pValue)
		{
			this.DataLocation = new NSString(pValue);
		}

		public string getDataLocation()
		{
			return (string)DataLocation;
		}

		public void setAutoLogon(bool pValue)
		{
			// Stored as 1 or 0 for the autoconnect binding; getAutoConnect treats only 1 as true.
			this.AutoConnect = pValue ? 1 : 0;
		}

		public bool getAutoConnect()
		{
			if(this.AutoConnect == 1)
				return true;
			else
				return false;
		}

		public void setSyncInterval(int pValue)
		{
			this.SyncInterval = new NSString(pValue.ToString());
		}

		public int getSyncInterval()
		{
			try
			{
				// Falls back to 5 when the text is not a whole number: "15" yields 15, while "",
				// "abc" or a null value yields 5.
				return int.Parse(this.SyncInterval);
			}
			catch
			{
				return 5;
			}
		}

		public void SetUnusedDriveLetters(List<string> pValue)
		{
			//Not necessary on MacOS
		}

		public void setSelectedDriveLetter(string pValue, bool pFixed)
		{
			this.MountPoint = new NSString(pValue);
		}

		public void SetReservedDriveLetter(string pLetter)
		{
			//not needed on Mac
		}

		public string getSelectedDriveLetter()
		{
			// Converts the NSString back to a string for the caller.
			return this.MountPoint;
		}

		public void setDirectServerLink(bool pValue)
		{
			//not needed on Mac
		}
		#endregion

		#region Properties

		[Export ("syncinterval")]
		public NSString SyncInterval
		{
			get { return this._strSyncInterval; }
			set
			{
				// Every assignment notifies and disposes the previous wrapper, so each caller
				// passes in a new NSString, as the set methods do.
				this.WillChangeValue ("syncinterval");
				if (this._strSyncInterval != null)
					this._strSyncInterval.Dispose ();
				this._strSyncInterval = value;
				this.DidChangeValue ("syncinterval");
			}
		}

		[Export("workspacelabel")]
		public NSString WorkspaceLabel
		{
			get { return this._strWorkspaceLabel; }
			set
			{
				this.WillChangeValue("workspacelabel");
				if (this._strWorkspaceLabel != null)
					this._strWorkspaceLabel.Dispose();
				this._strWorkspaceLabel = value;
				this.DidChangeValue("workspacelabel");
			}
		}
		[Export("username")]
		public NSString UserName
		{
			get { return this._strUserName; }
			set
			{
				this.WillChangeValue("username");
				if (this._strUserName != null)
					this._strUserName.Dispose();
				this._strUserName = value;
				this.DidChangeValue("username");
			}
		}
		[Export("datalocation")]
		public NSString DataLocation
		{
			get { return this._strDataLocation; }
			set
			{
				this.WillChangeValue("datalocation");
				if (this._strDataLocation != null)
					this._strDataLocation.Dispose();
				this._strDataLocation = value;
				this.DidChangeValue("datalocation");
			}
		}
		[Export("autoconnect")]
		public int AutoConnect
		{
			get { return this._intAutoConnect; }
			set
			{
				this.WillChangeValue("autoconnect");
				this._intAutoConnect = value;
				this.DidChangeValue("autoconnect");
			}
		}
		[Export("syncintervalvalues")]
		public NSMutableArray SyncIntervalValues
		{
			get
			{
				// Fills the list once on first read with "1" through "60"; later reads return the
				// same array.
				if (this._arrSyncIntervalValues.Count == 0)
				{
					for (int i = 1; i < 61; i++)
					{
						NSString NSi = new NSString(i.ToString());
						this._arrSyncIntervalValues.Add (NSi);
						// The array keeps its own reference to each element, so the managed
						// wrapper is released right after it is added.
						NSi.Dispose ();
					}
				}
				return this._arrSyncIntervalValues;
			}
		}
		/// <summary>
		/// Plain property without change notification; it chooses which branch
		/// btnChangeDataLocationClicked takes.
		/// </summary>
		[Export("isDirectory")]
		public bool IsDirectory
		{
			get { return this._isDirectory;}
			set { this._isDirectory = value;}
		}
		/// <summary>
		/// Not exported and raises no change notification, so only setSelectedDriveLetter and
		/// getSelectedDriveLetter use it.
		/// </summary>
		public new NSString MountPoint
		{
			get { return this._strMountPoint; }
			set { this._strMountPoint = value; }
		}

		[Export("EnableResize")]
		public bool EnableResize
		{
			get
			{
				return this._blnEnableResize;
			}
			set
			{
				// An equal value is ignored, so no notification is sent.
				if (this._blnEnableResize != value)
				{
					this.WillChangeValue("EnableResize");
					this._blnEnableResize = value;
					this.DidChangeValue("EnableResize");
				}
			}
		}
		[Export("EnableCompact")]
		public bool EnableCompact
		{
			get
			{
				return this._blnEnableCompact;
			}
			set
			{
				if (this._blnEnableCompact != value)
				{
					this.WillChangeValue("EnableCompact");
					this._blnEnableCompact = value;
					this.DidChangeValue("EnableCompact");
				}
			}
		}
		[Export("NewDiskSize")]
		public int NewDiskSize
		{
			get
			{
				return this._intNewDiskSize;
			}
			set
			{
				if (this._intNewDiskSize != value)
				{
					this.WillChangeValue("NewDiskSize");
					this._intNewDiskSize = value;
					this.DidChangeValue("NewDiskSize");
				}
			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Releases the backing wrappers and the interval array through SafeDispose.
				this.SafeDispose(_strSyncInterval, _strWorkspaceLabel, _strUserName, _strDataLocation, _strMountPoint, _arrSyncIntervalValues);
			}

			base.Dispose(disposing);
		}

		[Action("btnCancelClicked:")]
		void btnCancelClicked(NSObject sender)
		{
			if (this.cancelClicked != null)
				this.cancelClicked();
		}

		[Action("btnChangeDataLocationClicked:")]
		void btnChangeDataLocationClicked (NSObject sender)
		{
			// Configures the panel to pick exactly one directory and allows a new directory to be
			// created.
			NSOpenPanel oOpenPanel = NSOpenPanel.OpenPanel;
			oOpenPanel.CanCreateDirectories = true;
			oOpenPanel.CanChooseDirectories = true;
			oOpenPanel.CanChooseFiles = false;
			oOpenPanel.AllowsMultipleSelection = false;

			// The panel opens at the current data location, and its modal response is turned into
			// an int for the comparison.
			int result = int.Parse(oOpenPanel.RunModal(this._strDataLocation, new NSString()).ToString());

			//If pressed button is OK
			if (result == 1)
			{
				if (IsDirectory)
				{
					// A directory that PathHelper rejects brings up a critical alert and leaves
					// DataLocation unchanged.
					if (PathHelper.IsSyncableDirectory(new DirectoryInfo(oOpenPanel.Directory)))
					{
						// A non-empty directory needs confirmation, while an empty one is taken at
						// once.
						if (Directory.EnumerateFileSystemEntries(oOpenPanel.Directory).Any())
						{
							string strHeader = LocalizedStrings.WorkspaceProperties_PU_Dir_Not_Empty_Header;
							string strText = string.Format(LocalizedStrings.WorkspaceProperties_PU_Dir_Not_Empty_Text, BrandSettings.WebAppName);


							NSAlert alert = new NSAlert
							{
								AlertStyle = NSAlertStyle.Warning,
								InformativeText = strText,
								MessageText = strHeader
							};
							alert.AddButton(LocalizedStrings.btnOk);
							alert.AddButton(LocalizedStrings.btnCancel);

							// OK was added first, so only OK accepts the non-empty directory;
							// Cancel keeps the old location.
							if (alert.RunModal() == (int)NSAlertButtonReturn.First)
							{
								this.DataLocation = new NSString(oOpenPanel.Directory);
							}
						}
						else
						{
							this.DataLocation = new NSString(oOpenPanel.Directory);
						}
					}
					else
					{
						NSAlert alert = new NSAlert
						{
							AlertStyle = NSAlertStyle.Critical,
							InformativeText = LocalizedStrings.WorkspaceProperties_PU_Invalid_Dir
						};
						alert.RunModal();
					}
				}
				else
				{
					// The existing file name is kept and placed in the chosen directory, e.g.
					// "/Users/a/data/ws.img" with "/Volumes/b" chosen becomes "/Volumes/b/ws.img".
					this.DataLocation = new NSString(oOpenPanel.Directory + Path.DirectorySeparatorChar + Path.GetFileName(this.DataLocation));
				}
			}
		}

		[Action("btnCompactClicked:")]
		void btnCompactClicked (NSObject sender)
		{
			if (this.compactClicked != null)
				this.compactClicked();
		}

		[Action("btnOKClicked:")]
		void btnOKClicked (NSObject sender)
		{
			// Each of these actions raises its event only when a subscriber is attached, and none
			// of them passes arguments.
			if (this.okClicked != null)
				this.okClicked();
		}

		[Action("btnResizeClicked:")]
		void btnResizeClicked (NSObject sender)
		{
			if (this.resizeClicked != null)
				this.resizeClicked();
		}

		[Action("btnSynchronizeClicked:")]
		void btnSynchronizeClicked (NSObject sender)
		{
			if (this.synchronizeClicked != null)
				this.synchronizeClicked();
		}
		
		[Action("btnReindexClicked:")]
		void btnReindexClicked(NSObject sender)
		{
			if(this.reindexClicked != null)
				this.reindexClicked();
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
