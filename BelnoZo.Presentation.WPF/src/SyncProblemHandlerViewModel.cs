using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using IO.Path;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF {
  /// <summary>
  /// Tree of sync problems for the view. There is one workspace node per label, each holding the
  /// problem and conflict items of that workspace. A node is created on the first add for its label
  /// and dropped when a removal leaves it empty.
  /// </summary>
  public class SyncProblemHandlerViewModel : ViewModel {
    #region members
    private ObservableCollection<SyncProblemHandlerWorkspaceViewModel> _lstWorkspaces =null;
    private ViewModel _objSelectedItem;
    #endregion
    
    #region constructors
    public SyncProblemHandlerViewModel() {
      _lstWorkspaces = new ObservableCollection<SyncProblemHandlerWorkspaceViewModel>();
    }
    #endregion
    ///////////////////////////////////////////////////////////////////////
    /// Getter/Setter
    ///////////////////////////////////////////////////////////////////////
    #region properties
    public ObservableCollection<SyncProblemHandlerWorkspaceViewModel> Items {
      get { return this._lstWorkspaces; }
    }
    #endregion

    #region Functions
    /// <summary>
    /// Add the given syncProblem to the List of SyncProblems
    /// </summary>
    /// <param name="pWorkspace">The label of the Workspace the SynProblem occured</param>
    /// <param name="pSyncProblemPath">The SyncProblemPath of the SyncProblem</param>
    /// <param name="pFileName">The FileName of the File that caused the SyncProblem</param>
    /// <param name="pUnisonFileName">The FilePAth within the JSON-Snapshot of the File that caused the SyncProblem</param>
    /// <param name="pSyncErrorType">The type of the SyncProblem (unsupported, repeated_failure)</param>
    /// <param name="pSyncProblemSolutions">A List of possible Solutions</param>
    /// <param name="pSuggestedSyncProblemSolution">A suggested Solution, if any</param>
    /// <returns>The new created SyncProblem</returns>
    public SyncProblemHandlerItemViewModel AddSyncProblem(string pWorkspace, IPath pSyncProblemPath, string pFileName, string pUnisonFileName, GUISyncProblemType pSyncErrorType, List<ISyncProblemSolution> pSyncProblemSolutions, ISyncProblemSolution pSuggestedSyncProblemSolution) {
      // The item gets its solutions before it is added, so it is never in the bound tree without
      // them.
      SyncProblemHandlerItemViewModel lNewSyncProblem = new SyncProblemHandlerItemViewModel(pSyncProblemPath, pWorkspace, pFileName, pUnisonFileName, pSyncErrorType);
      lNewSyncProblem.setPossibleSolutions(pSyncProblemSolutions);
      lNewSyncProblem.setSuggestedSolution(pSuggestedSyncProblemSolution);
      this.AddSyncProblem(pWorkspace, lNewSyncProblem);

      return lNewSyncProblem;
    }//function
    /// <summary>
    /// Add the given syncProblem to the List of SyncProblems
    /// </summary>
    /// <param name="pWorkspace">The label of the Workspace the SynProblem occured</param>
    /// <param name="pSyncProblemPath">The SyncProblemPath of the SyncProblem</param>
    /// <param name="pFileName">The FileName of the File that caused the SyncProblem</param>
    /// <param name="pLocalEvent">The Local Event that caused the SyncProblem</param>
    /// <param name="pRemoteEvent">The Remote Event that caused the SyncProblem</param>
    /// <param name="pSyncProblemSolutions">A List of possible Solutions</param>
    /// <param name="pSuggestedSyncProblemSolution">A suggested Solution, if any</param>
    /// <returns>The new created Conflict</returns>
    public SyncProblemHandlerItemViewModel AddConflictSyncProblem(string pWorkspace, IPath pSyncProblemPath, string pFileName, GUIFileEvent pLocalEvent, GUIFileEvent pRemoteEvent, Int64 pLocalSize, Int64 pRemoteSize, string pLocalDate, string pRemoteDate, List<ISyncProblemSolution> pSyncProblemSolutions, ISyncProblemSolution pSuggestedSyncProblemSolution) {
      SyncProblemHandlerConflictViewModel lNewSyncProblem = new SyncProblemHandlerConflictViewModel(pSyncProblemPath, pWorkspace, pFileName, pLocalEvent, pRemoteEvent, pLocalSize, pRemoteSize, pLocalDate, pRemoteDate);
      lNewSyncProblem.setPossibleSolutions(pSyncProblemSolutions);
      lNewSyncProblem.setSuggestedSolution(pSuggestedSyncProblemSolution);
      this.AddSyncProblem(pWorkspace, lNewSyncProblem);
      return lNewSyncProblem;
    }//function
    /// <summary>
    /// Remove the SyncProblem with the given Informations.
    /// </summary>
    public void RemoveSyncProblem(string pWorkspaceLabel, IPath pSyncProblemPath, string pFilePath, string pUnisonFilePath, GUISyncProblemType pSyncErrorType) {
      // Only the label and path are used for matching. The other arguments are ignored, so every
      // item at this path in the workspace is removed, conflicts included.
      this.RemoveSyncProblem(pWorkspaceLabel, pSyncProblemPath);
    }//function
    /// <summary>
    /// Remove the Conflict with the given Informations.
    /// </summary>
    public void RemoveConflict(string pWorkspaceLabel, IPath pSyncProblemPath, string pFilePath, GUIFileEvent pLocalEvent, GUIFileEvent pRemoteEvent) {
      // Matched by label and path only, like RemoveSyncProblem, so plain sync problems at the same
      // path are removed as well.
      this.RemoveSyncProblem(pWorkspaceLabel, pSyncProblemPath);
    }//function
    /// <summary>
    /// Gets all SyncProblems for a specific workspace
    /// </summary>
    public List<SyncProblemData> GetSyncProblems(string pWorkspaceLabel) {
      return this.GetProblems(pWorkspaceLabel);
    }//function
    /// <summary>
    /// Gets all SyncConflicts for a specific workspace
    /// </summary>
    public List<SyncConflictData> GetSyncConflicts(string pWorkspaceLabel) {
      return this.GetConflicts(pWorkspaceLabel);
    }//function
    /// <summary>
    /// Remove all SyncProblems from the given workspace
    /// </summary>
    public void RemoveAllFromWorkspace(string pWorkspaceLabel) {
      this.RemoveAll(pWorkspaceLabel);
    }
    /// <summary>
    /// Adds a new SyncProblem to the Workspace with the given Label, creating the Workspace if needed
    /// </summary>
    private void AddSyncProblem(string pWorkspace, SyncProblemHandlerItemViewModel pSyncProblem) {
      SyncProblemHandlerWorkspaceViewModel lWorkspaceNode = null;
      for (int i = 0; i < this._lstWorkspaces.Count; i++) {
        // Labels are compared with string ==, which is ordinal and case-sensitive, and the first
        // matching node wins. AddSyncProblem reuses an existing node, so labels stay unique
        // through this class.
        if (this._lstWorkspaces[i].Header == pWorkspace) {
          lWorkspaceNode = this._lstWorkspaces[i];
          break;
        }//if
      }//for

      if (lWorkspaceNode == null) {
        lWorkspaceNode = new SyncProblemHandlerWorkspaceViewModel();
        lWorkspaceNode.Header = pWorkspace;

        // New workspaces are appended, so nodes appear in the order their first problem arrived.
        this.Items.Add(lWorkspaceNode);
      }//if

      lWorkspaceNode.Items.Add(pSyncProblem);
    }//function
    /// <summary>
    /// Removes the SyncProblem with the given SyncProblemPath from the Workspace with the given Label
    /// </summary>
    private void RemoveSyncProblem(string pWorkspace, IPath pSyncProblemPath) {
      SyncProblemHandlerWorkspaceViewModel lCurrentItem = null;
      for (int i = 0; i < this._lstWorkspaces.Count; i++) {
        if (this._lstWorkspaces[i].Header == pWorkspace) {
          lCurrentItem = this._lstWorkspaces[i];
          break;
        }//if
      }//for

      // An unknown label is ignored.
      if (lCurrentItem == null) {
        return;
      }//if

      IEnumerator<SyncProblemHandlerItemViewModel> tEnumerator = lCurrentItem.Items.GetEnumerator();
      tEnumerator.Reset();

      // Matches are collected first and removed afterwards, because changing the collection while
      // its enumerator runs makes MoveNext throw.
      List<SyncProblemHandlerItemViewModel> lToRemove = new List<SyncProblemHandlerItemViewModel>();
      while (tEnumerator.MoveNext()) {
        SyncProblemHandlerItemViewModel tCurrent = tEnumerator.Current;
        // Every item with this path is taken, not only the first.
        if (object.Equals(tCurrent.SyncProblemPath, pSyncProblemPath)) {
          lToRemove.Add(tCurrent);
        }//if
      }//while

      lToRemove.ForEach(s => {
        lCurrentItem.Items.Remove(s);
      });

      // The emptied workspace node is removed so no header without items is left in the tree.
      if (lCurrentItem.Items.Count == 0) {
        this.Items.Remove(lCurrentItem);
      }//if
    }//function
    /// <summary>
    /// Removes all SyncProblems from the given Workspace
    /// </summary>
    private void RemoveAll(string pWorkspace) {
      SyncProblemHandlerWorkspaceViewModel lFoundItem = null;
      for (int i = 0; i < this._lstWorkspaces.Count; i++) {
        if (this._lstWorkspaces[i].Header == pWorkspace) {
          lFoundItem = this._lstWorkspaces[i];
          break;
        }//if
      }//for

      if (lFoundItem == null) {
        return;
      }//if

      // The node's items are cleared as well, not only detached along with the node.
      lFoundItem.Items.Clear();
      this.Items.Remove(lFoundItem);
    }//function
    /// <summary>
    /// Gets all SyncProblems from the given Workspace
    /// </summary>
    private List<SyncProblemData> GetProblems(string pWorkspace) {
      List<SyncProblemData> tToReturn = new List<SyncProblemData>();

      SyncProblemHandlerWorkspaceViewModel lFoundItem = null;
      for (int i = 0; i < this._lstWorkspaces.Count; i++) {
        if (this._lstWorkspaces[i].Header == pWorkspace) {
          lFoundItem = this._lstWorkspaces[i];
          break;
        }//if
      }//for

      // An unknown label yields an empty list, never null.
      if (lFoundItem == null) {
        return tToReturn;
      }//if
           
      IEnumerator<SyncProblemHandlerItemViewModel> tEnumerator = lFoundItem.Items.GetEnumerator();
      tEnumerator.Reset();
      while (tEnumerator.MoveNext()) {
        SyncProblemHandlerItemViewModel tCurrent = tEnumerator.Current;
        // Items of type INVALID_EVENT are left out of the result.
        if (tCurrent.SyncProblemTypeEnum != GUISyncProblemType.INVALID_EVENT) {
          tToReturn.Add(new SyncProblemData() {
            FilePath = tCurrent.FileName,
            SyncProblemPath = tCurrent.SyncProblemPath,
            // Header holds the unison file name, or the file name when none was given.
            UnisonFilePath = tCurrent.Header,
            SyncErrorType = tCurrent.SyncProblemTypeEnum,
            WorspaceLabel = tCurrent.WorkspaceLabel
          });
        }//if
      }//while

      return tToReturn;
    }//function
    /// <summary>
    /// Gets all SyncConflicts from the given Workspace
    /// </summary>
    private List<SyncConflictData> GetConflicts(string pWorkspace) {
      List<SyncConflictData> tToReturn = new List<SyncConflictData>();

      SyncProblemHandlerWorkspaceViewModel lFoundItem = null;
      for (int i = 0; i < this._lstWorkspaces.Count; i++) {
        if (this._lstWorkspaces[i].Header == pWorkspace) {
          lFoundItem = this._lstWorkspaces[i];
          break;
        }//if
      }//for

      if (lFoundItem == null) {
        return tToReturn;
      }//if

      IEnumerator<SyncProblemHandlerItemViewModel> tEnumerator = lFoundItem.Items.GetEnumerator();
      tEnumerator.Reset();
      while (tEnumerator.MoveNext()) {
        SyncProblemHandlerItemViewModel tCurrent = tEnumerator.Current;
        // Only conflict items are returned; their sizes and dates are not copied.
        if (tCurrent is SyncProblemHandlerConflictViewModel) {
          SyncProblemHandlerConflictViewModel tConflict = tCurrent as SyncProblemHandlerConflictViewModel;
          tToReturn.Add(new SyncConflictData() {
            FilePath = tConflict.Header,
            SyncProblemPath = tConflict.SyncProblemPath,
            LocalEvent = tConflict.LocalEventEnum,
            RemoteEvent = tConflict.RemoteEventEnum,
            WorspaceLabel = tConflict.WorkspaceLabel
          });
        }//if
      }//while

      return tToReturn;
    }//function

    /// <summary>
    /// Returns the selected Solution of every SyncProblem together with its SyncProblemPath
    /// </summary>
    public Dictionary<ISyncProblemSolution, IPath> GetSyncProblemsToSolve() {
      // Keyed by the selected solution, so every item must have one and no two items may hold
      // equal solutions. Otherwise Add throws (ArgumentNullException or ArgumentException) and
      // nothing is returned. Items are visited workspace by workspace in tree order.
      Dictionary<ISyncProblemSolution, IPath> tSolutionsToSolve = new Dictionary<ISyncProblemSolution, IPath>();

      for (int i = 0; i < _lstWorkspaces.Count; i++) {
        for (int j = 0; j < _lstWorkspaces[i].Items.Count; j++) {
          tSolutionsToSolve.Add(_lstWorkspaces[i].Items[j].SelectedSolution, _lstWorkspaces[i].Items[j].SyncProblemPath);
        }//for
      }//for

      return tSolutionsToSolve;
    }
    #endregion
  }//class
}//namespace
