using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using AppKit;
using CoreFoundation;
using CoreGraphics;
using CoreImage;
using Foundation;
using ObjCRuntime;

using Logging;
using Threading;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.macOS
{
	// this controller class is attached to the info+problems window in the XIB. Its properties are pubilc so that it can be linked directly with
	// a generic offical dotnet WindowController (it appears that Xamarian does not create a subclass of NSWindowController in C#).
	//
	// It also handles the delegation of buttons events to methods in this controller. (I think) you can only delegate these events to a class
	// in the same xib file.
	//
	//
	[Register("SyncProblemHandlerController")]
	public class SyncProblemHandlerController : BaseWindowController, ISyncProblemHandler
	{
		#region "Public methods"
		//instance variables
		NSTreeController _trcSyncProblems = null;
		/// <summary>
		/// Root-level workspace nodes, each holding its problem items as children; the tree
		/// controller and outline view bind to it through the "syncProblems" key.
		/// </summary>
		NSMutableArray _arrSyncProblems = null;
		NSIndexPath _ipSelectedItem = null;
		readonly ConditionalWeakTable<SyncProblemHandlerItemViewModel, string> _unisonFilePaths = new ConditionalWeakTable<SyncProblemHandlerItemViewModel, string> ();

		// Constructors
		public SyncProblemHandlerController (IntPtr handle) : base (handle) 
		{
			// initialize any variables here
			Init();
		}

		[Export("initWithCoder:")]
		public SyncProblemHandlerController (NSCoder coder) : base (coder)
		{
			// initialize any variables here
			Init();
		}

		public SyncProblemHandlerController () : base ("SyncProblemHandler")
		{
			// initialize any variables here
			Init();
		}

		// Shared initialization code
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

		private void Init ()
		{
			// Any item's solution change redraws the solution pane for the current selection. The
			// handler is static, so it lives beyond this controller.
			SyncProblemHandlerItemViewModel.selectedSolutionChanged += new SyncProblemHandlerItemViewModel.voidEventHandler (showSolutionView);
			
			_arrSyncProblems = new NSMutableArray ();
			_trcSyncProblems = new NSTreeController ();
		}



		//
		// Events
		//
		public event ClickEventHandler solveClicked;
		public event ClickEventHandler closeClicked;
		public event genericEventHandler<GUISyncProblemType> moreInformationClicked;
		public event genericEventHandler<IO.Path.IPath> openFileLocationClicked;


		//
		// ISyncProblemHandler implementation
		//
		public void AddSyncProblem (string pWorkspaceLabel, IO.Path.IPath pSyncProblemPath, string pFilePath, string pUnisonFilePath, GUISyncProblemType pSyncErrorType,
		                            List<ISyncProblemSolution> pSyncProblemSolutions, ISyncProblemSolution pSuggestedSyncProblemSolution)
		{
			SyncProblemHandlerItemViewModel newSyncProb = new SyncProblemHandlerItemViewModel (pSyncProblemPath, pWorkspaceLabel, new NSString (pFilePath), pSyncErrorType,
				pSyncProblemSolutions, pSuggestedSyncProblemSolution);
			_unisonFilePaths.Add (newSyncProb, pUnisonFilePath);

			AddItem (pWorkspaceLabel, newSyncProb);
		}
		
		public void AddConflict (string pWorkspaceLabel, IO.Path.IPath pSyncProblemPath, string pFilePath, GUIFileEvent pLocalEvent, GUIFileEvent pRemoteEvent,
		                         long pLocalSize, long pRemoteSize, string pLocalDate, string pRemoteDate, List<ISyncProblemSolution> pSyncProblemSolutions, 
		                         ISyncProblemSolution pSuggestedSyncProblemSolution)
		{
			SyncProblemHandlerItemViewModel newSyncProb = new SyncProblemHandlerItemViewModel (pSyncProblemPath, pWorkspaceLabel, new NSString (pFilePath), pSyncProblemSolutions,
			                                                                                  pSuggestedSyncProblemSolution, pLocalEvent, pLocalSize, pLocalDate, pRemoteEvent,
				                                                                              pRemoteSize, pRemoteDate);

			AddItem (pWorkspaceLabel, newSyncProb);
		}

		public Dictionary<ISyncProblemSolution, IO.Path.IPath> GetSyncProblemsToSolve ()
		{
			Dictionary<ISyncProblemSolution, IO.Path.IPath> solutions = new Dictionary <ISyncProblemSolution, IO.Path.IPath>();

			// Walks workspace nodes and then their children. Only child items are read, so a
			// workspace node itself never adds an entry.
			for (nuint i = 0; i < SyncProblems.Count; i++)
			{
				for (nuint j = 0; j < SyncProblems.GetItem<SyncProblemHandlerItemViewModel>(i).SyncProblems.Count; j++)
				{
					SyncProblemHandlerItemViewModel vm = SyncProblems.GetItem<SyncProblemHandlerItemViewModel>(i).SyncProblems.GetItem<SyncProblemHandlerItemViewModel>(j);


					// The chosen solution is the key, so two items sharing one solution object
					// make Add throw an ArgumentException.
					solutions.Add (vm.SelectedSyncSolution, vm.SyncProblemPath);

				}
			}

			return solutions;
		}

		public void RemoveSyncProblem (string pWorkspaceLabel, IO.Path.IPath pSyncProblemPath, string pFilePath, string pUnisonFilePath, GUISyncProblemType pSyncErrorType)
		{
			RemoveItem (pWorkspaceLabel, pSyncProblemPath);
		}

		public void RemoveConflict (string pWorkspaceLabel, IO.Path.IPath pSyncProblemPath, string pFilePath, GUIFileEvent pLocalEvent, GUIFileEvent pRemoteEvent)
		{
			RemoveItem (pWorkspaceLabel, pSyncProblemPath);
		}

		public void RemoveAllFromWorkspace (string pWorkspaceLabel)
		{
			RemoveAll (pWorkspaceLabel);
		}

		public List<SyncProblemData> GetSyncProblems (string pWorkspaceLabel)
		{
			return GetProblems (pWorkspaceLabel);
		}

		
		public List<SyncConflictData> GetSyncConflicts (string pWorkspaceLabel)
		{
			return GetConflicts (pWorkspaceLabel);
		}



		public NSTreeController SyncProblemsTreeController 
		{ 
			[Export("SyncProblemsTreeController")]
			get
			{ 
				return _trcSyncProblems;
			}
			
			[Export("setSyncProblemsTreeController:")] 
			set
			{
				if (value != _trcSyncProblems) 
				{
					// Note that KVO change notifications are sent manually because the instance variable is directly changed.
					this.WillChangeValue("SyncProblemsTreeController");
					this.SafeDispose(_trcSyncProblems);
					_trcSyncProblems = value;
					
					this.DidChangeValue("SyncProblemsTreeController");              
					
				}
			}
		}


		
		public NSMutableArray SyncProblems 
		{ 
			[Export("syncProblems")]
			get
			{
				return _arrSyncProblems;
			}
			
			[Export("setSyncProblems:")] 
			set
			{
				// Unlike the other setters there is no equality check, so assigning the current
				// array disposes it and then stores the disposed instance.
				this.WillChangeValue("syncProblems");
				
				if (_arrSyncProblems != null) 
				{
					_arrSyncProblems.Dispose();
				}
				
				_arrSyncProblems = value;
				
				// Note that KVO change notifications are sent manually because the instance variable is directly changed.
				this.DidChangeValue("syncProblems");
			}
		}
			
		public NSIndexPath SelectedIndexPath 
		{ 
			[Export("selectedIndexPath")]
			get
			{
				return _ipSelectedItem;
			}
			
			[Export("setSelectedIndexPath:")] 
			set
			{
				if (value != _ipSelectedItem) 
				{
					
					this.WillChangeValue ("selectedIndexPath");

					this.SafeDispose(_ipSelectedItem);
					_ipSelectedItem = value;
					// Runs between Will and Did, so the solution pane is rebuilt before observers
					// learn of the new selection.
					showSolutionView();

					this.DidChangeValue ("selectedIndexPath");
					
				}
			}
		}
		#endregion

		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
		}

		void showSolutionView ()
		{
			NSView v = null;

			// Only a child item has a solution view. A workspace node, no selection or an item
			// without a view falls back to an empty NSView.
			if (_trcSyncProblems.SelectedObjects.Length > 0)
			{
				SyncProblemHandlerItemViewModel selectedItem = _trcSyncProblems.SelectedObjects[0] as SyncProblemHandlerItemViewModel;

				if (selectedItem != null && !selectedItem.IsWorkspace)
				{
					v = selectedItem.SelectedSyncSolution.View;
				}
			}

			if (v == null)
			{
				v = new NSView ();
			}

			// Fixed size for the solution pane, 758 by 78 points, set on whichever view is shown.
			v.Frame = new CGRect (0f, 0f, 758f, 78f);

			if (SyncSolutionView != null && SyncSolutionView.Subviews != null && SyncSolutionView.Subviews.Length > 0)
			{
				// Clears whatever view is already shown, so the pane always holds exactly one
				// subview after AddSubview.
				SyncSolutionView.Subviews = new NSView[0];
			}
			SyncSolutionView.AddSubview (v);
		}

		#region Properties
		public new SyncProblemHandler Window
		{
			get { return (SyncProblemHandler)base.Window; }
		}
		#endregion

		#region "Private methods"

		//
		// Work out which workspace node the sync item belongs to. If the worksapce node does not exist,
		// create it and add it to the list of items. 
		// If the workspace node already exists, find and add the item to the tree
		//
		void AddItem (string pWorkspaceLabel, SyncProblemHandlerItemViewModel pItem)
		{
			SyncProblemHandlerItemViewModel workspace = null;
			NSString strWorkspace = new NSString (pWorkspaceLabel);

			// Find it in array list
			for (nuint i = 0; i < SyncProblems.Count; i++)
			{
				// Workspaces are matched by their header text, so two workspaces with the same
				// label share one node.
				if (SyncProblems.GetItem<SyncProblemHandlerItemViewModel>(i).Header.IsEqual (strWorkspace))
				{
					workspace = SyncProblems.GetItem<SyncProblemHandlerItemViewModel>(i);
					// The node is taken out and appended again below, so each change moves its
					// workspace to the end of the list.
					SyncProblems.RemoveObject ((nint)i);
				}
			}

			// Its not there so create it and add it
			if (workspace == null)
			{
				workspace = new SyncProblemHandlerItemViewModel (strWorkspace);
			}

			//add item before adding to UI to set parent
			workspace.AddItem (pItem);

			this.WillChangeValue ("syncProblems");

			SyncProblems.Add (workspace);

			this.DidChangeValue ("syncProblems");

			expandTreeViewAndSelectFirstItem ();
		}


		void RemoveItem (string pWorkspaceLabel, IO.Path.IPath pSyncProblemPath)
		{
			SyncProblemHandlerItemViewModel workspace = null;
			NSString strWorkspace = new NSString (pWorkspaceLabel);

			// Find it in array list
			for (nuint i = 0; i < SyncProblems.Count; i++)
			{
				if (SyncProblems.GetItem<SyncProblemHandlerItemViewModel>(i).Header.IsEqual (strWorkspace))
				{
					workspace = SyncProblems.GetItem<SyncProblemHandlerItemViewModel>(i);

					// WillChangeValue opens here only when a match is found, yet DidChangeValue is
					// sent on every path below, the not-found return included.
					this.WillChangeValue ("syncProblems");

					SyncProblems.RemoveObject ((nint)i);
				}
			}

			// Its not there
			if (workspace == null)
			{
				this.DidChangeValue ("syncProblems");
				return;
			}

			workspace.RemoveItem (pSyncProblemPath);

			//If there are items left add the workspace back in to the SyncProblem collection
			if (workspace.ProblemCount () > 0)
			{
				SyncProblems.Add (workspace);

				this.DidChangeValue ("syncProblems");
			}
			else
			{
				this.DidChangeValue ("syncProblems");
			}

			//expand to highlight first item
			expandTreeViewAndSelectFirstItem ();

		}


		void RemoveAll (string pWorkspaceLabel)
		{
			SyncProblemHandlerItemViewModel workspace = null;
			NSString strWorkspace = new NSString (pWorkspaceLabel);

			// Find it in array list
			for (nuint i = 0; i < SyncProblems.Count; i++)
			{
				if (SyncProblems.GetItem<SyncProblemHandlerItemViewModel>(i).Header.IsEqual (strWorkspace))
				{
					workspace = SyncProblems.GetItem<SyncProblemHandlerItemViewModel>(i);

					this.WillChangeValue ("syncProblems");

					// The node is dropped from the array before its children are cleared, so the
					// tree stops showing it before RemoveAll runs.
					SyncProblems.RemoveObject ((nint)i);

					this.DidChangeValue ("syncProblems");

				}
			}

			// Its not there
			if (workspace == null)
			{
				return;
			}

			workspace.RemoveAll ();
			
			expandTreeViewAndSelectFirstItem ();

		}


		//Returns the sync problems of a workspace. MergeMoveConflict items are conflicts
		//and are left out here; GetConflicts returns those.
		public List<SyncProblemData> GetProblems (string pWorkspaceLabel)
		{
			List<SyncProblemData> dicret = new List<SyncProblemData> ();

			SyncProblemHandlerItemViewModel workspace = null;
			NSString strWorkspace = new NSString (pWorkspaceLabel);

			// Find it in array list
			for (nuint i = 0; i < SyncProblems.Count; i++)
			{
				if (SyncProblems.GetItem<SyncProblemHandlerItemViewModel>(i).Header.IsEqual (strWorkspace))
				{
					workspace = SyncProblems.GetItem<SyncProblemHandlerItemViewModel>(i);
				}
			}

			// Its not there
			if (workspace == null)
			{
				return dicret;
			}

			foreach (SyncProblemHandlerItemViewModel vm in workspace.GetItems ())
			{
				// MergeMoveConflict items are conflicts, so they are left to GetConflicts. Each
				// item lands in exactly one of the two lists.
				if (vm.SyncProblemType != GUISyncProblemType.MergeMoveConflict)
				{
					dicret.Add (new SyncProblemData () {
						FilePath = vm.Header,
						SyncProblemPath = vm.SyncProblemPath,
						UnisonFilePath = unisonFilePathOf (vm),
						SyncErrorType = vm.SyncProblemType,
						WorspaceLabel = vm.WorkspaceLabel
					});
				}
			}

			return dicret;
		}

		private string unisonFilePathOf (SyncProblemHandlerItemViewModel pItem)
		{
			string path;
			return _unisonFilePaths.TryGetValue (pItem, out path) ? path : (string)pItem.Header;
		}

		public List<SyncConflictData> GetConflicts (string pWorkspaceLabel)
		{
			List<SyncConflictData> dicret = new List<SyncConflictData> ();

			SyncProblemHandlerItemViewModel workspace = null;
			NSString strWorkspace = new NSString (pWorkspaceLabel);

			// Find it in array list
			for (nuint i = 0; i < SyncProblems.Count; i++)
			{
				if (SyncProblems.GetItem<SyncProblemHandlerItemViewModel>(i).Header.IsEqual (strWorkspace))
				{
					workspace = SyncProblems.GetItem<SyncProblemHandlerItemViewModel>(i);
				}
			}

			// Its not there
			if (workspace == null)
			{
				return dicret;
			}
			foreach (SyncProblemHandlerItemViewModel vm in workspace.GetItems ())
			{
				if (vm.SyncProblemType == GUISyncProblemType.MergeMoveConflict)
				{
					dicret.Add (new SyncConflictData () {
						FilePath = vm.Header,
						SyncProblemPath = vm.SyncProblemPath,
						LocalEvent = vm.LocalEventEnum,
						RemoteEvent = vm.RemoteEventEnum,
						WorspaceLabel = vm.WorkspaceLabel
					});
				}
			}

			return dicret;
		}

		private void expandTreeViewAndSelectFirstItem ()
		{
			//expand all
			TableView.ExpandItem (null, true);
			//once we have refreshed it, then we can set it back to having the first item selected
			TableView.SelectRow (1, false);
		}
		#endregion

		#region UI events and bindings
		[Outlet]
		public BRABERIALinkButton lnkMoreInfo { get; set; }
		
		[Outlet]
		public BRABERIALinkButton lnkOpenFileLocation { get; set; }
		
		[Outlet]
		public NSOutlineView TableView { get; set; }

		[Outlet]
		public NSView SyncSolutionView { get; set; }

		[Action("btnSolveClicked:")]
		void btnSolveClicked (NSObject sender)
		{
			if (solveClicked != null)
			{
				solveClicked();
			}
		}

		[Action("btnCancelClicked:")]
		void btnCancelClicked (NSObject sender)
		{
			if (closeClicked != null)
			{
				closeClicked();
			}
		}

		[Action("lnkMoreInfoClicked:")]
		void lnkMoreInfoClicked (NSObject sender)
		{
			// Only the first selected object counts. Workspace nodes are ignored, so with a header
			// selected the link does nothing.
			if (_trcSyncProblems.SelectedObjects.Length > 0)
			{
				SyncProblemHandlerItemViewModel selectedItem = _trcSyncProblems.SelectedObjects[0] as SyncProblemHandlerItemViewModel;

				if (selectedItem != null && !selectedItem.IsWorkspace)
				{
					if (moreInformationClicked != null)
					{
						moreInformationClicked (selectedItem.SyncProblemType);
					}
				}
			}
		}

		[Action("lnkOpenFileLocationClicked:")]
		void lnkOpenFileLocationClicked (NSObject sender)
		{
			// Same selection rule as More info: the event fires only for a problem item, and it
			// carries that item's path.
			if (_trcSyncProblems.SelectedObjects.Length > 0)
			{
				SyncProblemHandlerItemViewModel selectedItem = _trcSyncProblems.SelectedObjects[0] as SyncProblemHandlerItemViewModel;
				
				if (selectedItem != null && !selectedItem.IsWorkspace)
				{
					if (openFileLocationClicked != null)
					{
						openFileLocationClicked (selectedItem.SyncProblemPath);
					}
				}
			}
		}

		//Release the designer outlets for the UI Objects.
		void ReleaseDesignerOutlets ()
		{
			this.SafeDispose(lnkMoreInfo, lnkOpenFileLocation, TableView, SyncSolutionView);
		}
		#endregion
	}
}
