/*
 * Wraps an IWorkspaceSubscribers view behind the same interface and moves each call onto the
 * thread its switcher asks for before reaching the view. AddSubscribers and ClearSubscribers are
 * passed to the wrapped view through GuiSwitcher. The view's close click is raised again to this
 * class's own subscribers through MainSwitcher. The constructor hooks the view's two events and
 * the closed handler unhooks them.
 */
using BelnoZo.Presentation;
using BelnoZo.Business;
using Utilities.ErrorReporting;
using Utilities.Threading;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Invokers
{
    public class WorkspaceSubscribersInvoker : BaseFormInvoker<IWorkspaceSubscribers>, IWorkspaceSubscribers
    {
        public WorkspaceSubscribersInvoker(IWorkspaceSubscribers pGuiInterface):base(pGuiInterface)
        {
            _objGuiInterface.closeClicked += new ClickEventHandler(_objGuiInterface_closeClicked);
            _objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

        void _objGuiInterface_closed(IForm sender)
        {
            // A fresh delegate removes the earlier one because delegates match by target and
            // method, so once the view has closed this wrapper stops receiving its clicks.
            _objGuiInterface.closeClicked -= new ClickEventHandler(_objGuiInterface_closeClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        }

        public event ClickEventHandler closeClicked;
        void _objGuiInterface_closeClicked()
        {
            TypeSafeAsyncThreadSwitcher oSwitch = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            // When a switch is needed, the same method is queued on the switcher's thread and this
            // call returns at once. Only a call that needs no switch raises closeClicked, and it
            // does nothing if no one has subscribed.
            if (oSwitch.SwitchRequired)
            {
                oSwitch.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_closeClicked));
            }
            else
            {
                if (closeClicked != null) { closeClicked(); }
            }
        }
        public void AddSubscribers(string pName, string pEmail, GUISubscriberStatus pStatus)
        {
            TypeSafeAsyncThreadSwitcher<string, string, GUISubscriberStatus> oSwitch = new TypeSafeAsyncThreadSwitcher<string, string, GUISubscriberStatus>(GuiSwitcher);
            if (oSwitch.SwitchRequired)
            {
                // The three arguments are queued with the method, so the view receives the same
                // name, email and status on the switched thread.
                oSwitch.runAsync(new TypeSafeAsyncThreadSwitcher<string, string, GUISubscriberStatus>.func(AddSubscribers), pName, pEmail, pStatus);
            }
            else
            {
                _objGuiInterface.AddSubscribers(pName, pEmail, pStatus);
            }
        }
        public void ClearSubscribers()
        {
            TypeSafeAsyncThreadSwitcher oSwitch = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            if (oSwitch.SwitchRequired)
            {
                oSwitch.runAsync(new TypeSafeAsyncThreadSwitcher.func(ClearSubscribers));
            }
            else
            {
                _objGuiInterface.ClearSubscribers();
            }
        }
    }
}
