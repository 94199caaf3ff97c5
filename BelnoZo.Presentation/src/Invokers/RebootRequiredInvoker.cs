/*
 * Relays a reboot-required form's Reboot and Quit clicks as this object's own events, raised on
 * the base class's MainSwitcher rather than on the thread that fired them. The constructor
 * subscribes to the form's two click events and its closed event. The closed handler detaches all
 * three, itself included, so no further clicks are relayed after the form closes.
 */
using Threading;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Invokers
{
    public class RebootRequiredInvoker : BaseFormInvoker<IRebootRequired>, IRebootRequired
    {
        public RebootRequiredInvoker(IRebootRequired pGuiInterface) : base(pGuiInterface)
        {
            _objGuiInterface.quitClicked += new ClickEventHandler(_objGuiInterface_quitClicked);
            _objGuiInterface.rebootClicked += new ClickEventHandler(_objGuiInterface_rebootClicked);
            _objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

        /// <summary>
        /// Detaching the closed handler inside itself is allowed. A new delegate to the same method
        /// on the same instance matches the one added in the constructor.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.quitClicked -= new ClickEventHandler(_objGuiInterface_quitClicked);
            _objGuiInterface.rebootClicked -= new ClickEventHandler(_objGuiInterface_rebootClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        }

        // ReSharper disable once EventNeverSubscribedTo.Global
        // (This is an event interface, thus it doesn't have to have any subscribers by design)
        public event ClickEventHandler rebootClicked;

        // ReSharper disable once EventNeverSubscribedTo.Global
        // (This is an event interface, thus it doesn't have to have any subscribers by design)
        public event ClickEventHandler quitClicked;

        private void _objGuiInterface_rebootClicked()
        {
            // Off the main switcher's thread, the handler queues itself and returns. The second
            // call raises rebootClicked, which does nothing when nobody subscribes.
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_rebootClicked);
                return;
            }

            rebootClicked?.Invoke();
        }

        private void _objGuiInterface_quitClicked()
        {
            TypeSafeAsyncThreadSwitcher threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_quitClicked);
                return;
            }

            quitClicked?.Invoke();
        }
    }
}
