/*
 * Wraps an ISuspendWorkspace GUI object. Two parameterless button events are relayed up through
 * MainSwitcher, and two string setters are sent down through GuiSwitcher. The constructor
 * subscribes to both buttons and to closed. The closed handler removes all three subscriptions, so
 * once the form has closed the wrapped object no longer calls this invoker.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class SuspendWorkspaceInvoker : BaseFormInvoker<BelnoZo.Presentation.Interfaces.ISuspendWorkspace>, BelnoZo.Presentation.Interfaces.ISuspendWorkspace
    {

        public SuspendWorkspaceInvoker(BelnoZo.Presentation.Interfaces.ISuspendWorkspace pGuiInterface) : 
          base(pGuiInterface)
        {
            this._objGuiInterface.cancelClicked += new BelnoZo.Presentation.Interfaces.ClickEventHandler(this._objGuiInterface_cancelClicked);
            this._objGuiInterface.suspendWorkspaceClicked += new BelnoZo.Presentation.Interfaces.ClickEventHandler(this._objGuiInterface_suspendWorkspaceClicked);
            // This closed subscription pairs with the handler below, which removes itself along
            // with the two button subscriptions.
            this._objGuiInterface.closed += new BelnoZo.Presentation.Interfaces.ClosedEventHandler(this._objGuiInterface_closed);
        }

        /// <summary>
        /// This handler runs on whichever thread raised closed. It does no thread switch before
        /// changing the subscriptions.
        /// </summary>
        private void _objGuiInterface_closed(BelnoZo.Presentation.Interfaces.IForm sender)
        {
            this._objGuiInterface.cancelClicked -= new BelnoZo.Presentation.Interfaces.ClickEventHandler(this._objGuiInterface_cancelClicked);
            this._objGuiInterface.suspendWorkspaceClicked -= new BelnoZo.Presentation.Interfaces.ClickEventHandler(this._objGuiInterface_suspendWorkspaceClicked);
            // A handler may remove itself here: the delegate list being invoked for this raise is
            // already fixed, and only later raises are affected.
            this._objGuiInterface.closed -= new BelnoZo.Presentation.Interfaces.ClosedEventHandler(this._objGuiInterface_closed);
        }

        public event BelnoZo.Presentation.Interfaces.ClickEventHandler suspendWorkspaceClicked;
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler cancelClicked;

        private void _objGuiInterface_suspendWorkspaceClicked()
        {
            // suspendWorkspaceClicked is raised only from the run that needs no switch. When a
            // switch is needed, this call just queues itself.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(this._objGuiInterface_suspendWorkspaceClicked));
            }
            else
            {
                var handler = this.suspendWorkspaceClicked;
                if (handler != null)
                    handler();
            }
        }

        private void _objGuiInterface_cancelClicked()
        {
            // Cancel is relayed exactly like the suspend button, through MainSwitcher, and raises
            // cancelClicked with no arguments.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(this._objGuiInterface_cancelClicked));
            }
            else
            {
                var handler = this.cancelClicked;
                if (handler != null)
                    handler();
            }
        }
        
        public void SetWorkspaceLabel(string pLabel)
        {
            // The label text is forwarded as given. A null or empty label reaches the GUI
            // unchanged, because nothing here checks it.
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(this.SetWorkspaceLabel), pLabel);
            }
            else
            {
                this._objGuiInterface.SetWorkspaceLabel(pLabel);
            }
        }
        
        public void SetAccount(string pAccount)
        {
            // The account string takes the same GuiSwitcher route as the label and is passed to
            // the wrapped object's SetAccount.
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(this.SetAccount), pAccount);
            }
            else
            {
                this._objGuiInterface.SetAccount(pAccount);
            }
        }
    }
}
