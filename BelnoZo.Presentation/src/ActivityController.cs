/*
 * Shows the growing text of a workspace's log files in the view and closes the form when that
 * workspace leaves the cache or stops being in the Ok state. On load it subscribes to three
 * workspace factory events and starts one Tail on the sync log file, plus a second on the unison
 * log when legacy sync is forced. Both tails feed new text through objTail_tail into the view.
 * Pause and resume only detach and reattach that handler without stopping the tails, and the
 * closed handler stops the tails and undoes every subscription.
 */
using System;
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using Utilities.IO;

namespace BelnoZo.Presentation
{
  /// <summary>
  /// ActivityController - Composite Presenter
  /// </summary>
  public class ActivityController : BaseController<IActivity, FormInfo.ActivityFormInfo>  // Composite Presenter
  {
    #region Variables

      /// <summary>
      /// Set only when Settings.ForceLegacySync is true at load, so it can stay null; every use
      /// checks for null first.
      /// </summary>
      private Tail _objTail;
      /// <summary>
      /// Created on every load, for the workspace's sync log under Settings.LogDir.
      /// </summary>
      private Tail _objSyncLogTail;

    #endregion
    public ActivityController(IActivity pGuiInterface) : base(pGuiInterface)
    {
    }

    public ActivityController(IActivity pGuiInterface, FormInfo.ActivityFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
    {
    }

    #region Controller methods.

    /// <summary>
    /// Initialise the Controller, subscribe to events and trigger initialisation of the View.
    /// </summary>
    protected override void initialise()
    {
        // handle button clicks
        this._GuiInterface.clearClicked += new ClickEventHandler(this.btnClear_Click);

        // handle button clicks
        this._GuiInterface.closed += new ClosedEventHandler(this._GuiInterface_closed);
        this._GuiInterface.pauseClicked += new ClickEventHandler(this._GuiInterface_pauseClicked);
        this._GuiInterface.resumeClicked += new ClickEventHandler(this._GuiInterface_resumeClicked);

        this._GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
    }

    //handle workspaces being updated/synced
    private void WorkspaceFactory_ObjectsUpdated(System.Collections.Generic.List<Workspace> arrObjects)
    {
      // Looks the form's workspace up by ID in the factory cache instead of scanning arrObjects,
      // so any update batch triggers the check.
      Workspace objCached = this.WorkspaceFactory.GetObject(MyFormInfo.Workspace.ID);
      if (objCached == null || objCached.Status != Client.Vault.DriveState.Ok) this._GuiInterface.Close();  //workspace vanished or go into error state
    }

    //handle workspaces being deleted
    private void WorkspaceFactory_ObjectsDeleted(System.Collections.Generic.List<Workspace> arrObjects)
    {
      for (int i = 0; i < arrObjects.Count; i++)
      {
        // Deleted workspaces are matched by Name, not ID; the first match closes the form and
        // stops the scan.
        if (arrObjects[i].Name == MyFormInfo.Workspace.Name)
        {
          _GuiInterface.Close();
          return;
        }
      }
    }

    //handle workspaces being deleted
    private void WorkspaceFactory_AllObjectsDeleted()
    {
      // Any clearing of the cache closes the form, whatever workspace it showed.
      _GuiInterface.Close();
    }

    private void _GuiInterface_load()
    {
        //listen to WorkspacesFactory events
        this.WorkspaceFactory.ObjectsUpdated += new Utilities.CachedFactory<Workspace>.ObjectsUpdatedEventHandler(WorkspaceFactory_ObjectsUpdated);
        // These subscriptions are made on load, not in initialise, and are removed in the closed
        // handler.
        this.WorkspaceFactory.AllObjectsDeleted += new Utilities.CachedFactory<Workspace>.AllObjectsDeletedEventHandler(WorkspaceFactory_AllObjectsDeleted);
        this.WorkspaceFactory.ObjectsDeleted += new Utilities.CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);

        if (Settings.ForceLegacySync)
        {
          // For a workspace named "w1" this gives UnisonLogDir/w1/unison.w1.log, with the
          // platform's directory separator.
          string filename = String.Format("{0}{1}{2}{1}unison.{2}.log", Settings.UnisonLogDir, System.IO.Path.DirectorySeparatorChar, MyFormInfo.Workspace.Name);
          this._objTail = new Tail(filename);
          this._objTail.tail += new TailEventHandler(objTail_tail);
          // Both tails share objTail_tail, so their text is interleaved in one view in the order
          // it arrives.
          this._objTail.run(); 
        }

        // For "w1" this gives LogDir/w1/synclog.w1.txt.
        string syncLogFilename = String.Format("{0}{1}{2}{1}synclog.{2}.txt", Settings.LogDir, System.IO.Path.DirectorySeparatorChar, MyFormInfo.Workspace.Name);
        this._objSyncLogTail = new Tail(syncLogFilename);
        this._objSyncLogTail.tail += new TailEventHandler(objTail_tail);
        this._objSyncLogTail.run();

        //update label
        _GuiInterface.setWorkspaceLabel(String.Format("{0} [{1}]", MyFormInfo.Workspace.Label, MyFormInfo.Workspace.Name));
    }

    /// <summary>
    /// Unsubscribe from any events. This method gets called when the Form gets
    /// closed.
    /// </summary>
    /// <param name="sender"></param>
    private void _GuiInterface_closed(IForm sender)
    {
        //unsubscribe from Tail event
        if (this._objTail != null) this._objTail.tail -= new TailEventHandler(objTail_tail);
        // Detaching before stopping means later tail events no longer reach the view of a closed
        // form.
        if (this._objTail != null) this._objTail.stop();

        //unsubscribe from Tail event
        if (this._objSyncLogTail != null) this._objSyncLogTail.tail -= new TailEventHandler(objTail_tail);
        if (this._objSyncLogTail != null) this._objSyncLogTail.stop();

        //unsubscribe to WorkspacesFactory events
        this.WorkspaceFactory.ObjectsUpdated -= new Utilities.CachedFactory<Workspace>.ObjectsUpdatedEventHandler(WorkspaceFactory_ObjectsUpdated);
        this.WorkspaceFactory.AllObjectsDeleted -= new Utilities.CachedFactory<Workspace>.AllObjectsDeletedEventHandler(WorkspaceFactory_AllObjectsDeleted);
        this.WorkspaceFactory.ObjectsDeleted -= new Utilities.CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);

        // handle button clicks
        this._GuiInterface.clearClicked -= new ClickEventHandler(this.btnClear_Click);

        // handle button clicks
        this._GuiInterface.closed -= new ClosedEventHandler(this._GuiInterface_closed);
        this._GuiInterface.pauseClicked -= new ClickEventHandler(this._GuiInterface_pauseClicked);
        this._GuiInterface.resumeClicked -= new ClickEventHandler(this._GuiInterface_resumeClicked);
    }

    private void _GuiInterface_resumeClicked()
    {
        // Removing before adding keeps at most one subscription per tail, so repeated Resume
        // clicks don't show each chunk twice; removing an absent handler does nothing.
        if (this._objTail != null) this._objTail.tail -= new TailEventHandler(objTail_tail);
        if (this._objTail != null) this._objTail.tail += new TailEventHandler(objTail_tail);

        if (this._objSyncLogTail != null) this._objSyncLogTail.tail -= new TailEventHandler(objTail_tail);
        if (this._objSyncLogTail != null) this._objSyncLogTail.tail += new TailEventHandler(objTail_tail);
    }

    private void _GuiInterface_pauseClicked()
    {
        // The tails keep running while paused; text they raise in that time never reaches this
        // handler and is not shown after resume.
        if (this._objTail != null) this._objTail.tail -= new TailEventHandler(objTail_tail);
        if (this._objSyncLogTail != null) this._objSyncLogTail.tail -= new TailEventHandler(objTail_tail);
    }

    /// <summary>
    /// This method gets called when the user clicks the clear button.
    /// Clear the text in the view.
    /// </summary>
    private void btnClear_Click()
    {
        _GuiInterface.ClearText();
    }

    /// <summary>
    /// Each chunk from either tail is appended to the view as it is reported.
    /// </summary>
    private void objTail_tail(object sender, TailEventArgs e)
    {
        _GuiInterface.AddText(e.Tail);
    }
    #endregion
  }
}
