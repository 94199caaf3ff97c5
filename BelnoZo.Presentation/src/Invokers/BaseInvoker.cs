using System;

namespace BelnoZo.Presentation.Invokers
{
    /// <summary>
    /// Written from its callers (AppInvoker, StatusIconInvoker and, through BaseFormInvoker, every form invoker):
    /// holds the toolkit object an invoker wraps and the two switchers it moves calls with. Window calls go to
    /// GuiSwitcher, user actions to MainSwitcher, both taken from Threading's ThreadSwitcherFactory, where
    /// GUIManager sets the GUI switcher.
    /// </summary>
    public abstract class BaseInvoker<T>
    {
        protected T _objGuiInterface;

        protected BaseInvoker(T pGuiInterface)
        {
            _objGuiInterface = pGuiInterface;
            GuiSwitcher = new InvokerSwitcher(Threading.ThreadSwitcherFactory.GuiSwitcher);
            MainSwitcher = new InvokerSwitcher(Threading.ThreadSwitcherFactory.MainSwitcher);
        }

        protected InvokerSwitcher GuiSwitcher { get; }

        protected InvokerSwitcher MainSwitcher { get; }
    }

    /// <summary>
    /// An invoker's switcher, usable by both thread-switcher stacks the invokers are written against
    /// (Threading, and the older Utilities.Threading): both run the calls on the one thread of the Threading switcher.
    /// </summary>
    public sealed class InvokerSwitcher
    {
        private readonly Threading.ThreadSwitcher _objSwitcher;
        private readonly UtilitiesSwitcher _objUtilitiesSwitcher;

        public InvokerSwitcher(Threading.ThreadSwitcher pSwitcher)
        {
            _objSwitcher = pSwitcher;
            _objUtilitiesSwitcher = new UtilitiesSwitcher(pSwitcher);
        }

        public static implicit operator Threading.ThreadSwitcher(InvokerSwitcher pSwitcher)
        {
            return pSwitcher._objSwitcher;
        }

        public static implicit operator Utilities.Threading.ThreadSwitcher(InvokerSwitcher pSwitcher)
        {
            return pSwitcher._objUtilitiesSwitcher;
        }

        /// <summary>Hands Utilities.Threading's calls to the Threading switcher.</summary>
        private sealed class UtilitiesSwitcher : Utilities.Threading.ThreadSwitcher
        {
            private readonly Threading.ThreadSwitcher _objInner;

            public UtilitiesSwitcher(Threading.ThreadSwitcher pInner)
            {
                _objInner = pInner;
            }

            public override System.Threading.Thread Thread
            {
                get { return _objInner.Thread; }
            }

            protected override object invoke(Delegate pDel, params object[] pArgs)
            {
                return _objInner.run(pDel, pArgs);
            }

            protected override IAsyncResult beginInvoke(Delegate pDel, params object[] pArgs)
            {
                _objInner.runAsync(pDel, pArgs);
                return null;
            }
        }
    }
}
