/*
 * Bridges a getting-started download form and the rest of the program across threads. The
 * constructor catches three click events from the form: view, cancel and the getting-started link.
 * Each is re-run through MainSwitcher when needed and then re-raised as this invoker's event of
 * the same name. The two text setters travel the other way, through GuiSwitcher, before reaching
 * the form. When the form closes, all four subscriptions are removed.
 */
using BelnoZo.Presentation.Interfaces;
using Utilities.Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class DownloadGettingStartedInvoker : BaseFormInvoker<IDownloadGettingStarted>, IDownloadGettingStarted
    {
        public event ClickEventHandler viewClicked;
        public event ClickEventHandler cancelClicked;
        public event ClickEventHandler linkGettingStartedClicked;

        /// <summary>
        /// Hooks four handlers on the wrapped form. _objGuiInterface_closed must remove each one,
        /// so any new subscription here needs a matching removal there.
        /// </summary>
        public DownloadGettingStartedInvoker(IDownloadGettingStarted pGuiInterface)
            : base(pGuiInterface)
        {
            _objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_CancelClicked); 
            _objGuiInterface.viewClicked += new ClickEventHandler(_objGuiInterface_viewClicked);
            _objGuiInterface.linkGettingStartedClicked += new ClickEventHandler(_objGuiInterface_linkGettingStartedClicked);
            _objGuiInterface.closed +=new ClosedEventHandler(_objGuiInterface_closed);
        }

        /// <summary>
        /// Detaches every handler, itself last, so the form's events stop reaching this invoker
        /// once it has closed.
        /// </summary>
        void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_CancelClicked);
            _objGuiInterface.viewClicked -= new ClickEventHandler(_objGuiInterface_viewClicked);
            _objGuiInterface.linkGettingStartedClicked -= new ClickEventHandler(_objGuiInterface_linkGettingStartedClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        
        }

        /// <summary>
        /// If SwitchRequired, the method passes itself to runAsync and returns. The event is raised
        /// only on a pass that needs no switch, and only when it has a subscriber.
        /// </summary>
        void _objGuiInterface_viewClicked()
        {
            TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_viewClicked));
                return;
            }
            if (viewClicked != null)
                viewClicked();
        }

        /// <summary>
        /// This handler's name starts with a capital C, unlike its siblings. Any rename must update
        /// both the += line in the constructor and the -= line in the closed handler, or the
        /// removal will not compile.
        /// </summary>
        void _objGuiInterface_CancelClicked()
        {
            TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_CancelClicked));
                return;
            }
            if (cancelClicked != null)
                cancelClicked();
        }

        /// <summary>
        /// Same pattern as the view handler. Only this invoker's subscribers see the link click.
        /// </summary>
        void _objGuiInterface_linkGettingStartedClicked()
        {
            TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_linkGettingStartedClicked));
                return;
            }
            if (linkGettingStartedClicked != null)
                linkGettingStartedClicked();
        }

        #region IDownloadGettingStarted Members

        /// <summary>
        /// Calls into the form go through GuiSwitcher. No arguments travel, so only the method
        /// itself is handed to runAsync.
        /// </summary>
        public void setOnlineText()
        {
            TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(setOnlineText));
                return;
            }
            _objGuiInterface.setOnlineText();
        }

        /// <summary>
        /// Same hand-off as setOnlineText. The wrapped form decides what text is actually shown.
        /// </summary>
        public void setOfflineText()
        {
            TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            if (objSwitcher.SwitchRequired)
            {
                objSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(setOfflineText));
                return;
            }
            _objGuiInterface.setOfflineText();
        }

        #endregion
    }
}
