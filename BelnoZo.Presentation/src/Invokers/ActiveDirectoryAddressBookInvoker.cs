/*
 * Wraps an Active Directory address-book form behind the same interface it implements, so that
 * every event and call crosses threads through a switcher first. Events raised by the wrapped form
 * go to forwarding handlers, which re-raise them to this invoker's own subscribers through a
 * switcher built on MainSwitcher. Calls that push contacts into the form or read its selection go
 * through GuiSwitcher instead. Each method follows one pattern: if the switcher says a switch is
 * required, the method hands itself to the switcher and returns, and the re-entered call does the
 * work. The closed handler undoes the subscriptions the constructor makes.
 */
using System.Collections.Generic;
using Utilities.Interfaces;
using Utilities.Threading;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Invokers
{
  public class ActiveDirectoryAddressBookInvoker : BaseFormInvoker<IActiveDirectoryAddressBook>, IActiveDirectoryAddressBook
  {
    public ActiveDirectoryAddressBookInvoker(IActiveDirectoryAddressBook pGuiInterface)
      : base(pGuiInterface)
    {
      // Each subscription here needs a matching unsubscribe in the closed handler; a pair left out
      // there stays attached to the wrapped form.
      _objGuiInterface.searchClicked += _objGuiInterface_searchClicked;
      _objGuiInterface.okClicked += _objGuiInterface_okClicked;
      _objGuiInterface.cancelClicked += _objGuiInterface_cancelClicked;
      _objGuiInterface.helpClicked += _objGuiInterface_helpClicked;
      _objGuiInterface.closed += _objGuiInterface_closed;
    }

    /// <summary>
    /// Detaches every handler the constructor attached, this one included, so no later event from
    /// the closed form reaches this invoker's subscribers.
    /// </summary>
    void _objGuiInterface_closed(IForm sender)
    {
      _objGuiInterface.searchClicked -= _objGuiInterface_searchClicked;
      _objGuiInterface.okClicked -= _objGuiInterface_okClicked;
      _objGuiInterface.cancelClicked -= _objGuiInterface_cancelClicked;
      _objGuiInterface.helpClicked -= _objGuiInterface_helpClicked;
      _objGuiInterface.closed -= _objGuiInterface_closed;
    }


    /// <summary>
    /// Subscribers attach to these events rather than to the wrapped form, and are called only
    /// after the MainSwitcher check.
    /// </summary>
    public event searchClicked searchClicked;
    public event ClickEventHandler okClicked;
    public event ClickEventHandler cancelClicked;
    public event ClickEventHandler helpClicked;

    void _objGuiInterface_cancelClicked()
    {
      // When a switch is required, this method passes itself to runAsync and returns at once; the
      // re-entered call finds no switch required and raises the event, so the event fires once per
      // click. With no subscribers nothing is raised.
      TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_cancelClicked));
        return;
      }
      if (cancelClicked != null)
        cancelClicked();
    }

    void _objGuiInterface_okClicked()
    {
      TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_okClicked));
        return;
      }
      if (okClicked != null)
        okClicked();
    }

    void _objGuiInterface_helpClicked()
    {
      TypeSafeAsyncThreadSwitcher switcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_helpClicked));
        return;
      }
      if (helpClicked != null)
        helpClicked();
    }

    void _objGuiInterface_searchClicked(string pQuery)
    {
      TypeSafeAsyncThreadSwitcher<string> switcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
      if (switcher.SwitchRequired)
      {
        // The query is handed to runAsync along with the delegate, so the re-entered call raises
        // searchClicked with the same text.
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(_objGuiInterface_searchClicked), pQuery);
        return;
      }
      if (searchClicked != null)
        searchClicked(pQuery);
    }

    public void SetAvailableContacts(List<ActiveDirectoryContact> pContacts)
    {
      // Calls into the form use GuiSwitcher, not MainSwitcher. With runAsync the caller returns
      // without waiting for the form to receive the contacts.
      TypeSafeAsyncThreadSwitcher<List<ActiveDirectoryContact>> switcher = new TypeSafeAsyncThreadSwitcher<List<ActiveDirectoryContact>>(GuiSwitcher);
      if (switcher.SwitchRequired)
      {
        switcher.runAsync(new TypeSafeAsyncThreadSwitcher<List<ActiveDirectoryContact>>.func(SetAvailableContacts), pContacts);
        return;
      }
      _objGuiInterface.SetAvailableContacts(pContacts);
    }

    public List<string> GetSelectedContacts()
    {
      // A getter needs its result, so it uses the synchronous switcher: run invokes this method
      // again where no switch is needed and its return value is handed straight back.
      TypeSafeThreadSwitcher<List<string>> switcher = new TypeSafeThreadSwitcher<List<string>>(GuiSwitcher);
      if (switcher.SwitchRequired)
        return switcher.run(new TypeSafeThreadSwitcher<List<string>>.func(GetSelectedContacts));
      return _objGuiInterface.GetSelectedContacts();
    }
  }
}
