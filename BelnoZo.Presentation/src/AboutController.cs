using System;
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using Utilities.LogSender;

namespace BelnoZo.Presentation
{
  /// <summary>
  /// AboutController - Composite Presenter for the About form.
  /// The form is used with the task that checks for updates.
  /// </summary>
  public class AboutController : BaseController<IAbout, FormInfo.AboutFormInfo> // Composite Presenter
  {
    public AboutController(IAbout pGuiInterface) : base(pGuiInterface)
    {
    }

    public AboutController(IAbout pGuiInterface, FormInfo.AboutFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
    {
    }

    /// <summary>
    /// Initialise the Controller, subscribe to events and trigger initialisation of the View.
    /// </summary>
    protected override void initialise()
    {
      this._GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
      this._GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);

      //handle click on export log
      this._GuiInterface.exportLogsClicked += new ClickEventHandler(_GuiInterface_exportLogsClicked);

      //handle click on check for updates
      this._GuiInterface.checkForUpdatesClicked += new ClickEventHandler(_GuiInterface_checkForUpdatesClicked);
    }

    /// <summary>
    /// Unsubscribe from any events. This method gets called when the Form gets closed.
    /// </summary>
    /// <param name="sender"></param>
    private void _GuiInterface_closed(IForm sender)
    {
      // Each handler added in initialise is removed here, so a closed form no longer keeps this
      // controller reachable through the view's events.
      this._GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
      this._GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);

      //handle click on export log
      this._GuiInterface.exportLogsClicked -= new ClickEventHandler(_GuiInterface_exportLogsClicked);

      //handle click on check for updates
      this._GuiInterface.checkForUpdatesClicked -= new ClickEventHandler(_GuiInterface_checkForUpdatesClicked);
    }

    /// <summary>
    /// This method gets triggered when the View is fully loaded and visible to the user.
    /// So it can safely be used to add one-time initialisations, load data, etc. on the View. 
    /// </summary>
    private void _GuiInterface_load()
    {
      _GuiInterface.SetVersion(Settings.ClientVersion.Major + "." + Settings.ClientVersion.Minor + "." + Settings.ClientVersion.Build + "." + Settings.ClientVersion.Revision);
      _GuiInterface.SetAllowCheckForUpdates(Settings.CheckForUpdates);
    }

    /// <summary>
    /// This method gets called when the user clicks the export log button.
    /// </summary>
    private void _GuiInterface_exportLogsClicked()
    {
      LogSender.download();
    }

    /// <summary>
    /// This method gets called when the user clicks the check for updates button.
    /// </summary>
    private void _GuiInterface_checkForUpdatesClicked()
    {
      //user wants to check for updates, so set the flags indicating this is required 
      _GuiInterface.SetMessage(GUIMessageCode.CheckingForUpdates, GUIKnightRiderType.None);
      // This check was started by the user, so proxy credentials may be asked for here instead of
      // failing without a prompt.
      Settings.AskProxyCredentials = true;

      // The handler is added before the check starts so a completion raised right away is still
      // caught; it removes itself in onUpdateCompleted.
      UpdaterTask.completed += new UpdaterTask.UpdateCompleted(onUpdateCompleted);
      UpdaterTask.checkForUpdates();
    }

    private void onUpdateCompleted(Boolean pUpdatesAvailable, Version pForceVersion, Version pAvailableVersion, int? pDeadline)
    {
      // UpdaterTask.completed is static, so without this every later click would add another
      // handler and run the result more than once.
      UpdaterTask.completed -= new UpdaterTask.UpdateCompleted(onUpdateCompleted);

      if (pUpdatesAvailable)
      {
          // The checking message is cleared first so it does not stay under the update form that
          // opens next.
          _GuiInterface.ClearMessage();
        // Show update available form (either force or ask user if ok to download)
        GUIManager.show(new FormInfo.UpdateAvailableFormInfo(pDeadline, pForceVersion, pAvailableVersion));
      }
      else
      {
        // A green message tells the user the check finished and found no update.
        _GuiInterface.SetMessage(GUIMessageCode.UpdateNotFound, GUIKnightRiderType.Green);
      }
    }
  }
}
