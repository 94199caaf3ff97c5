/*
 * A WPF window lists synchronization problems and conflicts and turns the user's clicks into
 * events. The constructor creates one SyncProblemHandlerViewModel and makes it the DataContext.
 * Every add, remove and query method forwards to that same instance, so the window keeps no list
 * of its own. The two buttons raise solveClicked and closeClicked. The two hyperlinks raise
 * moreInformationClicked and openFileLocationClicked, passing the problem type or path of the row
 * whose SyncProblemHandlerItemViewModel is the link's DataContext.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using BelnoZo.Presentation.Interfaces.Properties;
using IO.Path;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
	/// <summary>
	/// Interaction logic for SyncProblemHandler.xaml
	/// </summary>
	public partial class SyncProblemHandler : BaseWindow, ISyncProblemHandler
	{
		
		/// <summary>
		/// The one view model shared by the XAML bindings and all the public methods below; the
		/// code shown assigns it only in the constructor.
		/// </summary>
		private SyncProblemHandlerViewModel _vwmSyncProblemHandler;
		
		
		#region constructor
		
		public SyncProblemHandler()
        {
            _vwmSyncProblemHandler = new SyncProblemHandlerViewModel();
            // DataContext is set before InitializeComponent, so bindings created while the XAML
            // loads resolve against this view model from the start.
            this.DataContext = _vwmSyncProblemHandler;			
			
			this.InitializeComponent();
		}

		#endregion
		
		
		#region events
		
        public event ClickEventHandler solveClicked;
        public event ClickEventHandler closeClicked;
		public event genericEventHandler<GUISyncProblemType> moreInformationClicked;
		public event genericEventHandler<IPath> openFileLocationClicked;

        /// <summary>
        /// Raises solveClicked with no arguments; the null check skips the call when nobody has
        /// subscribed, since invoking a null delegate would throw a NullReferenceException.
        /// </summary>
        private void btnSolve_Click(object sender, RoutedEventArgs e)
        {
            if (solveClicked != null)
            {
                solveClicked();
            }
        }

        /// <summary>
        /// Same pattern as the solve button, for closeClicked.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (closeClicked != null)
            {
                closeClicked();
            }
        }

		#endregion

		#region public methods 
		
        /// <summary>
        /// Passes every argument unchanged to the shared view model; the window adds no checks, so
        /// null or repeated input is handled only by the view model.
        /// </summary>
        public void AddSyncProblem(string pWorkspaceLabel, 
                                    IPath pSyncProblemPath,
                                    string pFilePath,
                                    string pUnisonFilePath,
                                    GUISyncProblemType pSyncErrorType,
                                    List<ISyncProblemSolution> pSyncProblemSolutions,
                                    ISyncProblemSolution pSuggestedSyncProblemSolution)
        {
            _vwmSyncProblemHandler.AddSyncProblem(pWorkspaceLabel,
                                                    pSyncProblemPath, 
                                                    pFilePath,
                                                    pUnisonFilePath,
                                                    pSyncErrorType,
                                                    pSyncProblemSolutions,
                                                    pSuggestedSyncProblemSolution);
        }


        /// <summary>
        /// Conflicts carry both sides' event, size and date, and go to AddConflictSyncProblem, a
        /// separate view model method from AddSyncProblem.
        /// </summary>
        public void AddConflict(string pWorkspaceLabel,
                                IPath pSyncProblemPath,
                                string pFilePath,
                                GUIFileEvent pLocalEvent,
                                GUIFileEvent pRemoteEvent,
                                long pLocalSize,
                                long pRemoteSize,
                                string pLocalDate,
                                string pRemoteDate,
                                List<ISyncProblemSolution> pSyncProblemSolutions,
                                ISyncProblemSolution pSuggestedSyncProblemSolution)
        {
            _vwmSyncProblemHandler.AddConflictSyncProblem(  pWorkspaceLabel,
                                                            pSyncProblemPath,
                                                            pFilePath,
                                                            pLocalEvent,
                                                            pRemoteEvent,
                                                            pLocalSize,
                                                            pRemoteSize,
                                                            pLocalDate,
                                                            pRemoteDate,
                                                            pSyncProblemSolutions,
                                                            pSuggestedSyncProblemSolution);
        }


        /// <summary>
        /// Each key is a solution and its value is the path it applies to; because it is a
        /// Dictionary, one solution object can map to only one path.
        /// </summary>
        public Dictionary<ISyncProblemSolution, IPath> GetSyncProblemsToSolve()
        {
            return _vwmSyncProblemHandler.GetSyncProblemsToSolve();
        }

		#endregion

        #region ui events

        /// <summary>
        /// When a solution combo box inside a problem row gets focus, the row's tree item is
        /// selected, so the row being edited becomes the selected one in the tree.
        /// </summary>
        private void cboSyncSolutionType_GotFocus(object sender, RoutedEventArgs e)
        {
            ComboBox objCombobox = sender as ComboBox;
            // The DataContext check limits this to combo boxes in problem rows, whose context is a
            // SyncProblemHandlerItemViewModel.
            if ((objCombobox != null) && (objCombobox.DataContext is SyncProblemHandlerItemViewModel))
            {
                DependencyObject objControl = objCombobox;
                DependencyObject objTreeViewItemParent = null;
                // Walks up the visual tree one parent at a time and stops at the first
                // TreeViewItem ancestor, which is the nearest row holding the combo box.
                do
                {
                    objControl = VisualTreeHelper.GetParent(objControl);
                    objTreeViewItemParent = objControl as TreeViewItem;
                } while (objTreeViewItemParent == null);

                (objTreeViewItemParent as TreeViewItem).IsSelected = true;
            }
        }

        /// <summary>
        /// Reports the clicked row's SyncProblemPath, found through the hyperlink's DataContext.
        /// Nothing happens if no one listens, the sender is not a Hyperlink, or the context is not
        /// a problem row.
        /// </summary>
        private void lnkOpenFileLocation_Click(object sender, RoutedEventArgs e)
        {
            if (openFileLocationClicked != null)
            {
                Hyperlink objHyperlink = sender as Hyperlink;
                if (objHyperlink != null)
                {
                    SyncProblemHandlerItemViewModel objSyncProblem = objHyperlink.DataContext as SyncProblemHandlerItemViewModel;
                    if (objSyncProblem != null)
                    {
                        openFileLocationClicked(objSyncProblem.SyncProblemPath);
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as above, but passes the row's problem type instead of its path.
        /// </summary>
        private void lnkClickHere_Click(object sender, RoutedEventArgs e)
        {
            if (moreInformationClicked != null)
            {
                Hyperlink objHyperlink = sender as Hyperlink;
                if (objHyperlink != null)
                {
                    SyncProblemHandlerItemViewModel objSyncProblem = objHyperlink.DataContext as SyncProblemHandlerItemViewModel;
                    if (objSyncProblem != null)
                    {
                        moreInformationClicked(objSyncProblem.SyncProblemTypeEnum);
                    }
                }
            }
        }

        #endregion
        #region ISyncProblemHandler Members

        /// <summary>
        /// Removal uses the same identifying values as AddSyncProblem, forwarded unchanged to the
        /// view model.
        /// </summary>
        public void RemoveSyncProblem(string pWorkspaceLabel, IO.Path.IPath pSyncProblemPath, string pFilePath, string pUnisonFilePath, GUISyncProblemType pSyncErrorType)
        {
            _vwmSyncProblemHandler.RemoveSyncProblem(pWorkspaceLabel, pSyncProblemPath, pFilePath, pUnisonFilePath, pSyncErrorType);
        }

        #endregion

        #region ISyncProblemHandler Members


        /// <summary>
        /// Conflict removal takes the two file events but not the sizes or dates given when the
        /// conflict was added.
        /// </summary>
        public void RemoveConflict(string pWorkspaceLabel, IPath pSyncProblemPath, string pFilePath, GUIFileEvent pLocalEvent, GUIFileEvent pRemoteEvent)
        {
            _vwmSyncProblemHandler.RemoveConflict(pWorkspaceLabel, pSyncProblemPath, pFilePath, pLocalEvent, pRemoteEvent);
        }

        #endregion

        #region ISyncProblemHandler Members


        /// <summary>
        /// Forwards only the label; the view model decides which entries belong to that workspace.
        /// </summary>
        public void RemoveAllFromWorkspace(string pWorkspaceLabel)
        {
            _vwmSyncProblemHandler.RemoveAllFromWorkspace(pWorkspaceLabel);
        }
        #endregion



        #region ISyncProblemHandler Members


        /// <summary>
        /// Problems and conflicts are read back per workspace label as two separate lists.
        /// </summary>
        public List<SyncProblemData> GetSyncProblems(string pWorkspaceLabel)
        {
            return _vwmSyncProblemHandler.GetSyncProblems(pWorkspaceLabel);
        }



        public List<SyncConflictData> GetSyncConflicts(string pWorkspaceLabel)
        {
            return _vwmSyncProblemHandler.GetSyncConflicts(pWorkspaceLabel);
        }

        #endregion
    }
}
