/*
 * Wraps a notification-setting window so that its button clicks reach subscribers on the main
 * thread and calls into the window run on the GUI thread. Each relay handler first checks whether
 * a thread switch is needed. If it is, the handler re-posts itself asynchronously through the
 * switcher and returns, and the re-entered call then raises the matching public event. The
 * window's close event removes the four subscriptions made in the constructor.
 */
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Invokers
{
    public class SetNotificationInvoker : BaseFormInvoker<ISetNotification>, ISetNotification, IForm
    {
        public SetNotificationInvoker(ISetNotification pGuiInterface) : base(pGuiInterface) {
            _objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.saveClicked += new ClickEventHandler(_objGuiInterface_saveClicked);
            _objGuiInterface.onlineClicked += new ClickEventHandler(_objGuiInterface_onlineClicked);
            _objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

        public event ClickEventHandler cancelClicked;
        public event ClickEventHandler saveClicked;
        public event ClickEventHandler onlineClicked;

        void _objGuiInterface_cancelClicked()
        {
            // The event is raised only in the branch where no switch is needed, so subscribers run
            // on the thread MainSwitcher targets; the save and online relays follow the same
            // pattern.
            Threading.TypeSafeAsyncThreadSwitcher objSwitcher = new Threading.TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(_objGuiInterface_cancelClicked);
            }
            else
            {
                // The event is null when nothing has subscribed, and this check keeps a click with
                // no listeners from throwing.
                if (cancelClicked != null) cancelClicked();
            }
        }

        void _objGuiInterface_saveClicked()
        {
            Threading.TypeSafeAsyncThreadSwitcher objSwitcher = new Threading.TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(_objGuiInterface_saveClicked);
            }
            else
            {
                if (saveClicked != null) saveClicked();
            }
        }

        void _objGuiInterface_onlineClicked()
        {
            Threading.TypeSafeAsyncThreadSwitcher objSwitcher = new Threading.TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(_objGuiInterface_onlineClicked);
            }
            else
            {
                if (onlineClicked != null) onlineClicked();
            }
        }

        private void _objGuiInterface_closed(IForm sender)
        {
            // Removing a freshly created delegate works because delegates compare equal by target
            // and method, so these lines undo the constructor's subscriptions.
            _objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.saveClicked -= new ClickEventHandler(_objGuiInterface_saveClicked);
            _objGuiInterface.onlineClicked -= new ClickEventHandler(_objGuiInterface_onlineClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        }

        public void SetFileOrFolderName(string pValue)
        {
            // This call runs in the opposite direction to the click relays: it forwards to the
            // window on the thread GuiSwitcher targets.
            Threading.TypeSafeAsyncThreadSwitcher<string> objSwitcher = new Threading.TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(SetFileOrFolderName, pValue);
            }
            else
            {
                _objGuiInterface.SetFileOrFolderName(pValue);
            }
        }
    }
}
