/*
 * Forwards an IServiceInfo GUI object. SetText reaches it through GuiSwitcher, and its OK click is
 * re-raised as OkClicked through MainSwitcher. When the GUI raises closed, both subscriptions made
 * in the constructor are removed, so the wrapped object stops calling back into this invoker.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class ServiceInfoInvoker : BaseFormInvoker<BelnoZo.Presentation.Interfaces.IServiceInfo>, BelnoZo.Presentation.Interfaces.IServiceInfo
    {

        public ServiceInfoInvoker(BelnoZo.Presentation.Interfaces.IServiceInfo pGuiInterface) : 
          base(pGuiInterface)
        {
            this._objGuiInterface.OkClicked += new BelnoZo.Presentation.Interfaces.ClickEventHandler(this.OnOk_Clicked);
            this._objGuiInterface.closed += new BelnoZo.Presentation.Interfaces.ClosedEventHandler(this.OnClose);
        }
        
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler OkClicked;
        
        public void SetText(string text)
        {
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(this.SetText), text);
            }
            else
            {
                this._objGuiInterface.SetText(text);
            }
        }

        private void OnOk_Clicked()
        {
            // The click carries no argument, so the non-generic switcher is used and runAsync is
            // given only the method.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher.func(this.OnOk_Clicked));
            }
            else if (this.OkClicked != null)
            {
                var handler = this.OkClicked;
                if (handler != null)
                    handler();
            }
        }

        private void OnClose(BelnoZo.Presentation.Interfaces.IForm sender)
        {
            // Each removal must match a delegate added in the constructor. Because closed is also
            // removed inside its own handler, a later close raised by the same object no longer
            // reaches this method.
            this._objGuiInterface.OkClicked -= new BelnoZo.Presentation.Interfaces.ClickEventHandler(this.OnOk_Clicked);
            this._objGuiInterface.closed -= new BelnoZo.Presentation.Interfaces.ClosedEventHandler(this.OnClose);
        }
    }
}
