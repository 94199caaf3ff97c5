/*
 * Wraps a form so that its own events reach the invoker's listeners on the main thread, and calls
 * into it run on the GUI thread. The constructor hooks five window events, and each handler checks
 * MainSwitcher before raising the invoker's matching event. Each forwarding method checks
 * GuiSwitcher, and all but showDialog and getClosed post the call and return at once. form_closed
 * undoes the constructor's subscriptions before it raises closed.
 */
using System;
using BelnoZo.Presentation.Interfaces;
using ErrorHandling;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    /// <summary>
    /// Written from its callers (the form invokers): the IForm part every form invoker shares. The window's own
    /// events reach the invoker's listeners on the main thread; calls into the window run on the GUI thread.
    /// </summary>
    public abstract class BaseFormInvoker<T> : BaseInvoker<T>, IForm where T : IForm
    {
        /// <summary>
        /// The five subscriptions made here are released only in form_closed, so they stay attached
        /// until the window raises closed.
        /// </summary>
        protected BaseFormInvoker(T pGuiInterface)
            : base(pGuiInterface)
        {
            _objGuiInterface.load += form_load;
            _objGuiInterface.closing += form_closing;
            _objGuiInterface.closed += form_closed;
            _objGuiInterface.escapePressed += form_escapePressed;
            _objGuiInterface.closedWithReason += form_closedWithReason;
        }

        /// <summary>
        /// Each event is raised with ?.Invoke, so a window event with no listener on the invoker is
        /// simply dropped.
        /// </summary>
        public event LoadEventHandler load;
        public event ClosingEventHandler closing;
        public event ClosedEventHandler closed;
        public event genericEventHandler escapePressed;
        public event genericEventHandler<CloseReason> closedWithReason;

        private void form_load()
        {
            // When a switch is needed, this same method is queued through runAsync and the current
            // call returns without raising anything. The queued call then passes the check on the
            // main thread and raises load. The other window handlers follow the same pattern.
            TypeSafeAsyncThreadSwitcher ts = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (ts.SwitchRequired) { ts.runAsync(form_load); return; }
            load?.Invoke();
        }

        private void form_closing()
        {
            TypeSafeAsyncThreadSwitcher ts = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (ts.SwitchRequired) { ts.runAsync(form_closing); return; }
            closing?.Invoke();
        }

        /// <summary>The window is gone: its events are let go, then the listeners are told.</summary>
        private void form_closed(IForm sender)
        {
            // The generic switcher carries sender into the queued call, so the re-entered
            // form_closed gets the same argument.
            TypeSafeAsyncThreadSwitcher<IForm> ts = new TypeSafeAsyncThreadSwitcher<IForm>(MainSwitcher);
            if (ts.SwitchRequired) { ts.runAsync(form_closed, sender); return; }
            // All five handlers are detached before listeners hear closed, so window events raised
            // from then on no longer reach this invoker.
            _objGuiInterface.load -= form_load;
            _objGuiInterface.closing -= form_closing;
            _objGuiInterface.closed -= form_closed;
            _objGuiInterface.escapePressed -= form_escapePressed;
            _objGuiInterface.closedWithReason -= form_closedWithReason;
            // Listeners receive the invoker itself, not the window's sender; sender is only
            // carried across the thread switch.
            closed?.Invoke(this);
        }

        private void form_escapePressed()
        {
            TypeSafeAsyncThreadSwitcher ts = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (ts.SwitchRequired) { ts.runAsync(form_escapePressed); return; }
            escapePressed?.Invoke();
        }

        private void form_closedWithReason(CloseReason pReason)
        {
            // The close reason travels with the queued call, so listeners see the value the window
            // raised.
            TypeSafeAsyncThreadSwitcher<CloseReason> ts = new TypeSafeAsyncThreadSwitcher<CloseReason>(MainSwitcher);
            if (ts.SwitchRequired) { ts.runAsync(form_closedWithReason, pReason); return; }
            closedWithReason?.Invoke(pReason);
        }

        public void SetMessage(ErrorHandling.LogCode pCode, GUIKnightRiderType pType)
        {
            // Every SetMessage overload posts to the GUI thread and returns before the message is
            // shown. A caller that needs ordering with later calls gets only the order in which
            // the posts are queued.
            TypeSafeAsyncThreadSwitcher<ErrorHandling.LogCode, GUIKnightRiderType> ts = new TypeSafeAsyncThreadSwitcher<ErrorHandling.LogCode, GUIKnightRiderType>(GuiSwitcher);
            if (ts.SwitchRequired) { ts.runAsync(SetMessage, pCode, pType); return; }
            _objGuiInterface.SetMessage(pCode, pType);
        }

        public void SetMessage(GUIMessageCode pCode, GUIKnightRiderType pType)
        {
            TypeSafeAsyncThreadSwitcher<GUIMessageCode, GUIKnightRiderType> ts = new TypeSafeAsyncThreadSwitcher<GUIMessageCode, GUIKnightRiderType>(GuiSwitcher);
            if (ts.SwitchRequired) { ts.runAsync(SetMessage, pCode, pType); return; }
            _objGuiInterface.SetMessage(pCode, pType);
        }

        public void SetMessage(int pCode, GUIKnightRiderType pType, string pMessage)
        {
            TypeSafeAsyncThreadSwitcher<int, GUIKnightRiderType, string> ts = new TypeSafeAsyncThreadSwitcher<int, GUIKnightRiderType, string>(GuiSwitcher);
            if (ts.SwitchRequired) { ts.runAsync(SetMessage, pCode, pType, pMessage); return; }
            _objGuiInterface.SetMessage(pCode, pType, pMessage);
        }

        public void SetMessage(GUIMessageCode pCode)
        {
            TypeSafeAsyncThreadSwitcher<GUIMessageCode> ts = new TypeSafeAsyncThreadSwitcher<GUIMessageCode>(GuiSwitcher);
            if (ts.SwitchRequired) { ts.runAsync(SetMessage, pCode); return; }
            _objGuiInterface.SetMessage(pCode);
        }

        public void SetMessage(GUIMessageCode pCode, GUIKnightRiderType pType, string pMessage)
        {
            TypeSafeAsyncThreadSwitcher<GUIMessageCode, GUIKnightRiderType, string> ts = new TypeSafeAsyncThreadSwitcher<GUIMessageCode, GUIKnightRiderType, string>(GuiSwitcher);
            if (ts.SwitchRequired) { ts.runAsync(SetMessage, pCode, pType, pMessage); return; }
            _objGuiInterface.SetMessage(pCode, pType, pMessage);
        }

        public void ClearMessage()
        {
            // ClearMessage is posted like SetMessage, so a SetMessage and a ClearMessage sent from
            // another thread run on the GUI thread in the order they were posted.
            TypeSafeAsyncThreadSwitcher ts = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            if (ts.SwitchRequired) { ts.runAsync(ClearMessage); return; }
            _objGuiInterface.ClearMessage();
        }

        public void Close()
        {
            // Close only posts the request. The window's closed event comes back later through
            // form_closed on the main thread.
            TypeSafeAsyncThreadSwitcher ts = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            if (ts.SwitchRequired) { ts.runAsync(Close); return; }
            _objGuiInterface.Close();
        }

        public void Show()
        {
            TypeSafeAsyncThreadSwitcher ts = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            // Show returns at once when called off the GUI thread, so the window may not be
            // visible yet when the caller continues.
            if (ts.SwitchRequired) { ts.runAsync(Show); return; }
            _objGuiInterface.Show();
        }

        public void activate()
        {
            TypeSafeAsyncThreadSwitcher ts = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
            if (ts.SwitchRequired) { ts.runAsync(activate); return; }
            _objGuiInterface.activate();
        }

        /// <summary>A dialog holds its caller until it closes, so this one waits for the GUI thread.</summary>
        public void showDialog()
        {
            // The plain ThreadSwitcher comes from InvokerSwitcher's implicit conversion, and run
            // blocks until showDialog has re-entered and finished on the GUI thread.
            ThreadSwitcher ts = GuiSwitcher;
            if (ts.SwitchRequired) { ts.run(new Action(showDialog)); return; }
            _objGuiInterface.showDialog();
        }

        public void setRighToLeft(bool RightToLeft)
        {
            TypeSafeAsyncThreadSwitcher<bool> ts = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            // The flag is carried into the queued call, so each post applies the value it was
            // called with.
            if (ts.SwitchRequired) { ts.runAsync(setRighToLeft, RightToLeft); return; }
            _objGuiInterface.setRighToLeft(RightToLeft);
        }

        public bool getClosed()
        {
            // A result is needed, so this uses the blocking run and hands back the value getClosed
            // returned on the GUI thread.
            TypeSafeThreadSwitcher<bool> ts = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
            if (ts.SwitchRequired) return ts.run(getClosed);
            return _objGuiInterface.getClosed();
        }
    }
}
