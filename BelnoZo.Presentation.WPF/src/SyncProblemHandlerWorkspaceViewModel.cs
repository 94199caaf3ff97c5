/*
 * Workspace node that groups sync problems under its Header label. SyncProblemHandlerViewModel
 * finds nodes by Header and removes a node once its items are gone.
 */
using IO.Path;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF {
  public class SyncProblemHandlerWorkspaceViewModel : SyncProblemHandlerItemViewModelBase {
    ///////////////////////////////////////////////////////////////////////
    /// Constructors
    ///////////////////////////////////////////////////////////////////////
    #region constructors
    public SyncProblemHandlerWorkspaceViewModel() :
      base() {

    }//function
    #endregion
  }//class
}//namespace
