using System;
using AppKit;
using Foundation;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using System.Collections.Generic;
using Utilities;

namespace BelnoZo.Presentation.macOS
{
	/// <summary>
	/// Window controller for the activate-workspaces dialog; the list and totals are exposed
	/// through key-value-observed properties that the nib binds to.
	/// </summary>
	[Register ("ActivateWorkspacesController")]
	public class ActivateWorkspacesController : BaseWindowController, IActivateWorkspaces
	{
		#region IActivateWorkspaces implementation

		public event genericEventHandler<Dictionary<string, string>> activateClicked;

		public event ClickEventHandler cancelClicked;

		/// <summary>
		/// IActivateWorkspaces' form: the workspace type plays no part in this window.
		/// </summary>
		public void AddWorkspace(string pLabel, string pReservedDriveLetter, bool pFixed, GUIMessageCode pMessage, GUIWorkspaceType pTypeWorkspace, long pRequiredDiskSpace)
		{
			AddWorkspace(pLabel, pReservedDriveLetter, pFixed, pMessage, pRequiredDiskSpace, false, pFixed);
		}

		public void AddWorkspace(string pLabel, string pReservedDriveLetter, bool pFixed, GUIMessageCode pMessage, long pRequiredDiskSpace, bool pUseNoneCache, bool pDriveTypeFixed)
		{
			strLabel = new NSString (pLabel);

			// Every added workspace starts selected, so it counts toward the total as soon as
			// sizes are known.
			vwmWs = new ActivateWorkspacesWorkspaceViewModel (strLabel, true, pMessage, pRequiredDiskSpace);

			// Workspaces.Add mutates the array in place and does not go through the setter, so the
			// change notifications are raised by hand here.
			WillChangeValue ("workspaces");
			Workspaces.Add(vwmWs);
			DidChangeValue ("workspaces");

			// The subscription is removed again in RemoveWorkspace and Dispose; a workspace added
			// twice under one label is subscribed twice.
			vwmWs.ImportChanged += viewModel_ImportChanged;
		}

		public void RemoveWorkspace(string pLabel)
		{
			// The same array instance is assigned back after removal, so the Workspaces setter
			// sees no change and neither disposes it nor notifies.
			array_Workspaces = Workspaces;
			for (nuint i = 0; i < array_Workspaces.Count; i++) 
			{
				vwmWs = array_Workspaces.GetItem<ActivateWorkspacesWorkspaceViewModel>(i);

				// Only the first workspace with this label is removed; if none matches, the list
				// is left as it is and the total is still recomputed.
				if (vwmWs.Label.Equals(pLabel))
				{
					vwmWs.ImportChanged -= viewModel_ImportChanged;

					array_Workspaces.RemoveObject((nint)i);
					Workspaces = array_Workspaces;
					break;
				}
			}

			// recalculate required disk space
			recalculateRequiredDiskSpace ();
		}

		public void SetUnusedDriveLetters(List<string> pDriveLetters)
		{

		}

		/// <summary>
		/// A negative value means the free space is unknown, which keeps the low-space warning off.
		/// </summary>
		public void SetAvailableDiskSpace(long pBytes)
		{
			_lngAvailableDiskSpace = pBytes;

			AvailableDiskSpace = ByteToHumanReadableFormatConverter.Convert (pBytes);

			recalculateRequiredDiskSpace ();
		}

		/// <summary>
		/// An unknown label changes no entry, but the total is still recomputed.
		/// </summary>
		public void SetRequiredDiskSpace(string pLabel, long pBytes)
		{
			array_Workspaces = Workspaces;

			for (nuint i = 0; i < array_Workspaces.Count; i++) 
			{
				vwmWs = array_Workspaces.GetItem<ActivateWorkspacesWorkspaceViewModel>(i);
				if (vwmWs.Label == pLabel)
				{
					vwmWs.RequiredDiskSpaceInBytes = pBytes;
					break;
				}
			}

			recalculateRequiredDiskSpace ();
		}

		public void SetDriveTypeOptionEnabled(bool pEnabled)
		{
			
		}

		public Dictionary<string, GUIDriveType> getDriveTypes()
		{
			return new Dictionary<string, GUIDriveType> ();
		}
		#endregion

		#region members

		/// <summary>
		/// Used in AddWorkspace()
		/// </summary>
		ActivateWorkspacesWorkspaceViewModel vwmWs;

		/// <summary>
		/// Workspaces property
		/// <see cref="Workspaces"/>
		/// </summary>
		NSMutableArray _arrWorkspaces = new NSMutableArray ();

		/// <summary>
		/// used in SetAvailableDiskSpace
		/// </summary>
		long _lngAvailableDiskSpace = -1;

		/// <summary>
		/// NotEnoughAvailableDiskSpace property
		/// </summary>
		private bool _blnNotEnoughAvailableDiskSpace;

		/// <summary>
		/// used in AddWorkspace
		/// </summary>
		NSString strLabel = new NSString();

		/// <summary>
		/// used in RemoveWorkspace, SetRequiredDiskSpace and recalculateRequiredDiskSpace
		/// </summary>
		NSMutableArray array_Workspaces = new NSMutableArray ();

		/// <summary>
		/// TotalRequiredDiskSpace property
		/// <see cref="TotalRequiredDiskSpace"/>
		/// </summary>
		NSString _strTotalRequiredDiskSpace = new NSString ();

		/// <summary>
		/// AvailableDiskSpace property
		/// <see cref="AvailableDiskSpace"/>
		/// </summary>
		NSString _strAvailableDiskSpace = new NSString ("Unknown");
		#endregion

		#region properties

		/// <summary>
		/// Notifies the GUI about <see cref="ActivateWorkspacesWorkspaceViewModel"/>-List changes
		/// </summary>
		/// <value>The workspaces.</value>
		[Export("workspaces")]
		public NSMutableArray Workspaces 
		{ 
			// The setter disposes the previous array, so it must not be given an array that is
			// still in use elsewhere.
			get { return _arrWorkspaces;}
			set
			{
				if (value != _arrWorkspaces) 
				{
					WillChangeValue ("workspaces");

					// Dispose the exisisting mutable array (if any)
					if (_arrWorkspaces != null)
					{
						_arrWorkspaces.Dispose ();
					}

					_arrWorkspaces = value;

					DidChangeValue ("workspaces");
				}
			}			
		}

		/// <summary>
		/// Notifies the GUI about changes to the "NotEnoughAvailableDiskSpace" Flag
		/// </summary>
		/// <value><c>true</c> if not enough available disk space; otherwise, <c>false</c>.</value>
		[Export("notEnoughAvailableDiskSpace")]
		public bool NotEnoughAvailableDiskSpace { 
			get 
			{
				return _blnNotEnoughAvailableDiskSpace; 
			} 
			set 
			{
				if (_blnNotEnoughAvailableDiskSpace != value) 
				{
					WillChangeValue ("notEnoughAvailableDiskSpace");
					_blnNotEnoughAvailableDiskSpace = value;
					DidChangeValue ("notEnoughAvailableDiskSpace");
				}
			} 
		}

		/// <summary>
		/// Notifies the GUI about changes to the total required diskspace
		/// </summary>
		/// <value>The total required disk space as string</value>
		[Export("totalRequiredDiskSpace")]
		public NSString TotalRequiredDiskSpace 
		{
			get 
			{
				return _strTotalRequiredDiskSpace;
			}
			set 
			{
				if (_strTotalRequiredDiskSpace != value) 
				{
					WillChangeValue ("totalRequiredDiskSpace");

					// Dispose the exisisting string (if any)
					if (_strTotalRequiredDiskSpace != null) 
					{
						_strTotalRequiredDiskSpace.Dispose ();
					}

					_strTotalRequiredDiskSpace = value;

					DidChangeValue ("totalRequiredDiskSpace");
				}
			}
		}

		/// <summary>
		/// Notifies the GUI about changes to the available disk space
		/// </summary>
		/// <value>The available disk space as string</value>
		[Export("availableDiskSpace")]
		public NSString AvailableDiskSpace { 
			get 
			{
				return _strAvailableDiskSpace;
			}
			set 
			{
				if (value != _strAvailableDiskSpace) 
				{
					WillChangeValue ("availableDiskSpace");

					// Dispose the exisisting string (if any)
					if (_strAvailableDiskSpace != null) 
					{
						_strAvailableDiskSpace.Dispose ();
					}
						
					_strAvailableDiskSpace = value;
					
					DidChangeValue ("availableDiskSpace");
				}
			} 
		}
		#endregion

		#region protected methods

		/// <summary>
		/// recalculates RequiredDiskSpace for all workspaces and Workspaces total Required Diskspace (taking SelectedFlagChanged Events into account)
		/// </summary>
		protected void recalculateRequiredDiskSpace()
		{
			// Sentinel totals: -2 means at least one selected size is unknown, -1 means
			// indefinite; either one ends the scan at the first selected workspace that has it.
			long lngTotalRequiredDiskSpace = 0;

			array_Workspaces = Workspaces;
			// A failure while reading the list makes the total indefinite (-1) instead of letting
			// the exception escape.
			try {
				for (nuint i = 0; i < array_Workspaces.Count; i++) {
					vwmWs = array_Workspaces.GetItem<ActivateWorkspacesWorkspaceViewModel> (i);

					if (vwmWs.Import) {
						if (vwmWs.RequiredDiskSpaceInBytes == -2) {
							// If any required disk space is unknown, set total to unknow (escape :loop)
							lngTotalRequiredDiskSpace = -2;
							break;
						}
						if (vwmWs.RequiredDiskSpaceInBytes == -1) {
							// If any required disk space is indefinit, set total to indefinit (escape :loop)
							lngTotalRequiredDiskSpace = -1;
							break;
						}
						// Zero and any other negative size add nothing; for example, selected
						// sizes of 100, 0 and 250 give 350.
						if (vwmWs.RequiredDiskSpaceInBytes > 0) {
							// Otherwise add it to the total
							lngTotalRequiredDiskSpace = lngTotalRequiredDiskSpace + vwmWs.RequiredDiskSpaceInBytes;
						} 
					}
				}
			} catch {
				// The warning needs both values to be non-negative, and it triggers at equality
				// too, so needing 500 bytes with 500 free already warns.
				lngTotalRequiredDiskSpace = -1;
			}

			// Set the TotalRequiredDiskSpace
			TotalRequiredDiskSpace = ByteToHumanReadableFormatConverter.Convert (lngTotalRequiredDiskSpace);

			// Set the flag for NotEnoughDiskSpace
			// Only set it, if the available disk space is defined (>= 0) and the total required disk space is defined too (not indefinit or unknown)
			NotEnoughAvailableDiskSpace = (_lngAvailableDiskSpace < 0 || lngTotalRequiredDiskSpace < 0) ? false : lngTotalRequiredDiskSpace >= _lngAvailableDiskSpace;
		}

		/// <summary>
		/// Recalculates the required disk space when the import flag of a workspace changes.
		/// </summary>
		protected void viewModel_ImportChanged()
		{
			// Fired from each workspace's Import setter, so Select All and Deselect All recompute
			// the total once per workspace.
			recalculateRequiredDiskSpace ();
		}
		#endregion



		public ActivateWorkspaces Window
		{
			get { return (ActivateWorkspaces)base.Window; }
		}

		public ActivateWorkspacesController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ActivateWorkspacesController (NSCoder coder) : base (coder)
		{
		}


		public ActivateWorkspacesController () : base ("ActivateWorkspaces")
		{
			
		}

		// Loads another nib that has this window's controls (AddExistingAccountWizardImportWorkspaces)
		protected ActivateWorkspacesController (string pNibName) : base (pNibName)
		{
		}


		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}




		/// <summary>
		/// ImportChanged handlers are removed before the array is disposed so that no workspace
		/// keeps calling into a disposed controller.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Disposal
				this.SafeDispose (strLabel);
				if (array_Workspaces != null && array_Workspaces != _arrWorkspaces)
				{
					array_Workspaces.Dispose ();
				}
				// The outlet is released before _arrWorkspaces is walked.
				ReleaseDesignerOutlets ();
				
				if (_arrWorkspaces != null) 
				{
					for (nuint i = 0; i < _arrWorkspaces.Count; i++) 
					{
						_arrWorkspaces.GetItem<ActivateWorkspacesWorkspaceViewModel> (i).ImportChanged -= viewModel_ImportChanged;
					}
					_arrWorkspaces.Dispose ();
				}		
			}
			base.Dispose(disposing);
		}

		[Outlet]
		AppKit.NSArrayController arrWorkspaces { get; set; }

		[Action ("btnCancelClicked:")]
		void CancelClicked (NSObject sender)
		{
			if (cancelClicked != null) 
			{
				cancelClicked();
			}
		}

		[Action ("btnSelectAllClicked:")]
		void SelectAllClicked (NSObject sender)
		{
			// Setting Import on each workspace raises ImportChanged, and that keeps the total and
			// the warning current.
			if (Workspaces != null && Workspaces.Count > 0) 
			{
				for (nuint i = 0; i < Workspaces.Count; i++) 
				{
					Workspaces.GetItem<ActivateWorkspacesWorkspaceViewModel> (i).Import = true;
				}
			}
		}

		[Action ("btnDeSelectAllClicked:")]
		void DeSelectAllClicked (NSObject sender)
		{
			if (Workspaces != null && Workspaces.Count > 0) 
			{
				for (nuint i = 0; i < Workspaces.Count; i++) 
				{
					Workspaces.GetItem<ActivateWorkspacesWorkspaceViewModel> (i).Import = false;
				}
			}
		}

		[Action ("btnImportClicked:")]
		void ImportClicked (NSObject sender)
		{
			// When nobody subscribes, the click does nothing; the selection is collected only when
			// it will be delivered.
			if (activateClicked != null) {
				Dictionary<string, string> dicWs = new Dictionary<string, string> ();

				// Collect the selected Workspaces
				for (nuint i = 0; i < Workspaces.Count; i++) 
				{
					vwmWs = Workspaces.GetItem<ActivateWorkspacesWorkspaceViewModel> (i);

					if (vwmWs.Import) 
					{
						// Keys are the labels, so two selected workspaces with the same label make
						// Dictionary.Add throw.
						dicWs.Add(vwmWs.Label, IO.Filesystem.Filesystem.Instance.GetMountDir(vwmWs.Label));
					}
				}

				activateClicked(dicWs);
			}
		}

		void ReleaseDesignerOutlets() 
		{
			if (arrWorkspaces != null) 
			{
				arrWorkspaces.Dispose ();
				arrWorkspaces = null;
			}
		}
	}
}
