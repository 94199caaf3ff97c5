/*
 * Wraps an IUpdateAvailable form and exposes the same interface, passing its download, continue
 * and what's-new clicks through MainSwitcher and then raising them as this object's own events.
 * Calls into the form, here setDaysRemaining, go through GuiSwitcher instead. The constructor
 * subscribes to the form's events and the closed handler removes those subscriptions, so
 * forwarding lasts until the form closes.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;
namespace BelnoZo.Presentation.Invokers
{
    public class UpdateAvailableInvoker : BaseFormInvoker<IUpdateAvailable>, IUpdateAvailable
    {
        public event ClickEventHandler downloadClicked;
        public event ClickEventHandler continueClicked;
        public event ClickEventHandler whatsNewClicked;
        public UpdateAvailableInvoker(IUpdateAvailable pGuiInterface) : base(pGuiInterface)
        {
            _objGuiInterface.continueClicked += _objGuiInterface_continueClicked;
            _objGuiInterface.downloadClicked += _objGuiInterface_downloadClicked;
            _objGuiInterface.whatsNewClicked += _objGuiInterface_whatsNewClicked;
            _objGuiInterface.closed += _objGuiInterface_closed;
        }

        /// <summary>
        /// Detaches all four handlers, itself included, so the closed form no longer holds
        /// delegates to this invoker's methods.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.continueClicked -= _objGuiInterface_continueClicked;
            _objGuiInterface.downloadClicked -= _objGuiInterface_downloadClicked;
            _objGuiInterface.whatsNewClicked -= _objGuiInterface_whatsNewClicked;
            _objGuiInterface.closed -= _objGuiInterface_closed;
        }

        private void _objGuiInterface_whatsNewClicked()
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            // When a switch is required, the handler re-issues itself through the switcher and
            // returns; the re-issued call then raises whatsNewClicked only if something has
            // subscribed.
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(_objGuiInterface_whatsNewClicked); return; }
            if (whatsNewClicked != null) { whatsNewClicked(); }
        }

        private void _objGuiInterface_downloadClicked()
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(_objGuiInterface_downloadClicked); return; }
            if (downloadClicked != null) { downloadClicked(); }
        }

        private void _objGuiInterface_continueClicked()
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(_objGuiInterface_continueClicked); return; }
            if (continueClicked != null) { continueClicked(); }
        }

        public void setDaysRemaining(int? pValue)
        {
            var lobjSwitcher = new TypeSafeAsyncThreadSwitcher<int?>(GuiSwitcher);
            // A null value is passed through unchanged to the form.
            if (lobjSwitcher.SwitchRequired) { lobjSwitcher.runAsync(setDaysRemaining, pValue); return; }
            _objGuiInterface.setDaysRemaining(pValue);
        }
    }
}
