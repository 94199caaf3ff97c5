/*
 * Wraps the add-account wizard's workspace page behind the same interface it implements, routing
 * every event and call across threads through a switcher. Button clicks, fileserver label edits
 * and validation requests from the wrapped page go to forwarding handlers, which re-raise them
 * through a switcher built on MainSwitcher to this invoker's subscribers. Setters and getters for
 * labels, validation status, create flags, drive letters and form validity go to the page through
 * GuiSwitcher. Each method checks SwitchRequired, and if it is true, re-enters itself through the
 * switcher and returns, so the real work runs only on the re-entered call. The closed handler
 * undoes every subscription the constructor makes.
 */
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using Utilities.Threading;

namespace BelnoZo.Presentation.Invokers
{
  public class AddAccountWizardCreateWorkspaceInvoker : BaseFormInvoker<IAddAccountWizardCreateWorkspace>, IAddAccountWizardCreateWorkspace
  {
    public AddAccountWizardCreateWorkspaceInvoker(IAddAccountWizardCreateWorkspace pGuiInterface)
      : base(pGuiInterface)
    {
      // The two validate events are wired to handlers with get in their names; those handlers
      // raise validateTeamFileserver and validatePersonalFileserver. Every pair here must be
      // removed again in the closed handler.
      _objGuiInterface.cancelClicked += _objGuiInterface_cancelClicked;
      _objGuiInterface.continueClicked += _objGuiInterface_continueClicked;
      _objGuiInterface.moreInfoClicked += _objGuiInterface_moreInfoClicked;
      _objGuiInterface.teamFileserverLabelChanged += _objGuiInterface_teamFileserverLabelChanged;
      _objGuiInterface.personalFileserverLabelChanged += _objGuiInterface_personalFileserverLabelChanged;
      _objGuiInterface.validateTeamFileserver += _objGuiInterface_getTeamFileserver;
      _objGuiInterface.validatePersonalFileserver += _objGuiInterface_getPersonalFileserver;
      _objGuiInterface.closed += _objGuiInterface_closed;
    }

    /// <summary>
    /// Detaches all eight handlers, this one included, once the page reports it closed, so later
    /// events from the page are not forwarded.
    /// </summary>
    void _objGuiInterface_closed(IForm pSender)
    {
      _objGuiInterface.cancelClicked -= _objGuiInterface_cancelClicked;
      _objGuiInterface.continueClicked -= _objGuiInterface_continueClicked;
      _objGuiInterface.moreInfoClicked -= _objGuiInterface_moreInfoClicked;
      _objGuiInterface.teamFileserverLabelChanged -= _objGuiInterface_teamFileserverLabelChanged;
      _objGuiInterface.personalFileserverLabelChanged -= _objGuiInterface_personalFileserverLabelChanged;
      _objGuiInterface.validateTeamFileserver -= _objGuiInterface_getTeamFileserver;
      _objGuiInterface.validatePersonalFileserver -= _objGuiInterface_getPersonalFileserver;
      _objGuiInterface.closed -= _objGuiInterface_closed;
    }


    /// <summary>
    /// Subscribers attach here rather than to the wrapped page; each raise happens only after the
    /// MainSwitcher check.
    /// </summary>
    public event ClickEventHandler moreInfoClicked;
    public event ClickEventHandler continueClicked;
    public event ClickEventHandler cancelClicked;
    public event ChangedEventHandler validateTeamFileserver;
    public event ChangedEventHandler validatePersonalFileserver;

    /// <summary>
    /// Label-change events carry the new label text as their only argument.
    /// </summary>
    public event genericEventHandler<string> teamFileserverLabelChanged;
    public event genericEventHandler<string> personalFileserverLabelChanged;

    /// <summary>
    /// Forwards the page's validatePersonalFileserver event. When a switch is required, it queues
    /// itself with runAsync and returns, so the event is raised only on the re-entered call and
    /// only once. With no subscribers nothing happens.
    /// </summary>
    void _objGuiInterface_getPersonalFileserver()
    {
      TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_getPersonalFileserver));
        return;
      }
      if (validatePersonalFileserver != null)
        validatePersonalFileserver();
    }

    /// <summary>
    /// Forwards the page's validateTeamFileserver event, in the same way as the personal one.
    /// </summary>
    void _objGuiInterface_getTeamFileserver()
    {
      TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_getTeamFileserver));
        return;
      }
      if (validateTeamFileserver != null)
        validateTeamFileserver();
    }

    /// <summary>
    /// The label text travels with the delegate through runAsync, so the re-entered call raises
    /// personalFileserverLabelChanged with the value the page reported.
    /// </summary>
    void _objGuiInterface_personalFileserverLabelChanged(string pValue)
    {
      TypeSafeAsyncThreadSwitcher<string> switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(_objGuiInterface_personalFileserverLabelChanged), pValue);
        return;
      }
      if (personalFileserverLabelChanged != null)
        personalFileserverLabelChanged(pValue);
    }

    /// <summary>
    /// Same as the personal label handler, for the team fileserver label.
    /// </summary>
    void _objGuiInterface_teamFileserverLabelChanged(string pValue)
    {
      TypeSafeAsyncThreadSwitcher<string> switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(_objGuiInterface_teamFileserverLabelChanged), pValue);
        return;
      }
      if (teamFileserverLabelChanged != null)
        teamFileserverLabelChanged(pValue);
    }

    /// <summary>
    /// Click forwarders take no arguments and use the non-generic switcher.
    /// </summary>
    void _objGuiInterface_moreInfoClicked()
    {
      TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_moreInfoClicked));
        return;
      }
      if (moreInfoClicked != null)
        moreInfoClicked();
    }

    void _objGuiInterface_continueClicked()
    {
      TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_continueClicked));
        return;
      }
      if (continueClicked != null)
        continueClicked();
    }

    void _objGuiInterface_cancelClicked()
    {
      TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_cancelClicked));
        return;
      }
      if (cancelClicked != null)
        cancelClicked();
    }

    /// <summary>
    /// Validation status goes to the page through GuiSwitcher. With runAsync the caller may return
    /// before the page shows the status.
    /// </summary>
    public void SetTeamFileserverValidationStatus(GUIValidationStatus pValue)
    {
      TypeSafeAsyncThreadSwitcher<GUIValidationStatus> switcher = new TypeSafeAsyncThreadSwitcher<GUIValidationStatus>(GuiSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher<GUIValidationStatus>.func(SetTeamFileserverValidationStatus), pValue);
        return;
      }
      _objGuiInterface.SetTeamFileserverValidationStatus(pValue);
    }

    public void SetPersonalFileserverValidationStatus(GUIValidationStatus pValue)
    {
      TypeSafeAsyncThreadSwitcher<GUIValidationStatus> switcher = new TypeSafeAsyncThreadSwitcher<GUIValidationStatus>(GuiSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher<GUIValidationStatus>.func(SetPersonalFileserverValidationStatus), pValue);
        return;
      }
      _objGuiInterface.SetPersonalFileserverValidationStatus(pValue);
    }

    /// <summary>
    /// Label setters use the same asynchronous pattern. Whether a getter called right after one of
    /// them sees the new text depends on the order in which the switcher runs queued and
    /// synchronous calls.
    /// </summary>
    public void SetTeamFileserverLabel(string pLabel)
    {
      TypeSafeAsyncThreadSwitcher<string> switcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(SetTeamFileserverLabel), pLabel);
        return;
      }
      _objGuiInterface.SetTeamFileserverLabel(pLabel);
    }

    public void SetPersonalFileserverLabel(string pLabel)
    {
      TypeSafeAsyncThreadSwitcher<string> switcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(SetPersonalFileserverLabel), pLabel);
        return;
      }
      _objGuiInterface.SetPersonalFileserverLabel(pLabel);
    }

    /// <summary>
    /// The create flags are pushed to the page asynchronously; GetCreateTeamFileserver and
    /// GetCreatePersonalFileserver read them back through the synchronous switcher.
    /// </summary>
    public void SetCreateTeamFileserver(bool pCreate)
    {
      TypeSafeAsyncThreadSwitcher<bool> switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher<bool>.func(SetCreateTeamFileserver), pCreate);
        return;
      }
      _objGuiInterface.SetCreateTeamFileserver(pCreate);
    }

    public void SetCreatePersonalFileserver(bool pCreate)
    {
      TypeSafeAsyncThreadSwitcher<bool> switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher<bool>.func(SetCreatePersonalFileserver), pCreate);
        return;
      }
      _objGuiInterface.SetCreatePersonalFileserver(pCreate);
    }

    /// <summary>
    /// The getters use TypeSafeThreadSwitcher, whose run returns a value, because the caller needs
    /// the page's current label; the re-entered call reads it and run hands it back.
    /// </summary>
    public string GetTeamFileserverLabel()
    {
      TypeSafeThreadSwitcher<string> switcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
      if (switcher.SwitchRequired)
        return switcher.run(new TypeSafeThreadSwitcher<string>.func(GetTeamFileserverLabel));
      return _objGuiInterface.GetTeamFileserverLabel();
    }

    public string GetPersonalFileserverLabel()
    {
      TypeSafeThreadSwitcher<string> switcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
      if (switcher.SwitchRequired)
        return switcher.run(new TypeSafeThreadSwitcher<string>.func(GetPersonalFileserverLabel));
      return _objGuiInterface.GetPersonalFileserverLabel();
    }

    /// <summary>
    /// The create-flag getters follow the same synchronous pattern as the label getters, returning
    /// the bool the page reports.
    /// </summary>
    public bool GetCreateTeamFileserver()
    {
      TypeSafeThreadSwitcher<bool> switcher = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
      if (switcher.SwitchRequired)
        return switcher.run(new TypeSafeThreadSwitcher<bool>.func(GetCreateTeamFileserver));
      return _objGuiInterface.GetCreateTeamFileserver();
    }

    public bool GetCreatePersonalFileserver()
    {
      TypeSafeThreadSwitcher<bool> switcher = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
      if (switcher.SwitchRequired)
        return switcher.run(new TypeSafeThreadSwitcher<bool>.func(GetCreatePersonalFileserver));
      return _objGuiInterface.GetCreatePersonalFileserver();
    }

    /// <summary>
    /// Supplies the drive letters the page may offer. The two drive-letter getters below return the
    /// page's current choice for each fileserver.
    /// </summary>
    public void SetUnusedDriveLetters(List<string> pDriveLetters)
    {
      TypeSafeAsyncThreadSwitcher<List<string>> switcher = new TypeSafeAsyncThreadSwitcher<List<string>>(GuiSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher<List<string>>.func(SetUnusedDriveLetters), pDriveLetters);
        return;
      }
      _objGuiInterface.SetUnusedDriveLetters(pDriveLetters);
    }

    /// <summary>
    /// Read synchronously so that the caller gets the page's current team drive letter rather than
    /// a queued call.
    /// </summary>
    public string GetTeamFileserverDriveLetter()
    {
      TypeSafeThreadSwitcher<string> switcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
      if (switcher.SwitchRequired)
        return switcher.run(new TypeSafeThreadSwitcher<string>.func(GetTeamFileserverDriveLetter));
      return _objGuiInterface.GetTeamFileserverDriveLetter();
    }

    public string GetPersonalFileserverDriveLetter()
    {
      TypeSafeThreadSwitcher<string> switcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
      if (switcher.SwitchRequired)
        return switcher.run(new TypeSafeThreadSwitcher<string>.func(GetPersonalFileserverDriveLetter));
      return _objGuiInterface.GetPersonalFileserverDriveLetter();
    }

    /// <summary>
    /// Pushed asynchronously, like the other setters; the caller does not wait for the page to
    /// apply the validity flag.
    /// </summary>
    public void SetFormIsValid(bool pValue)
    {
      TypeSafeAsyncThreadSwitcher<bool> switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher<bool>.func(SetFormIsValid), pValue);
        return;
      }
      _objGuiInterface.SetFormIsValid(pValue);
    }

    /// <summary>
    /// Only the personal fileserver has an enable setter in this class. It follows the same
    /// asynchronous GuiSwitcher pattern as the other setters.
    /// </summary>
    public void SetEnablePersonalFileserver(bool pValue)
    {
      TypeSafeAsyncThreadSwitcher<bool> switcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher<bool>.func(SetEnablePersonalFileserver), pValue);
        return;
      }
      _objGuiInterface.SetEnablePersonalFileserver(pValue);
    }
  }
}
