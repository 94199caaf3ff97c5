/*
 * Relays the OK and proxy-settings clicks of the wrapped INoClientSettings form to this object's
 * own events. It raises them only when MainSwitcher reports that no thread switch is required, and
 * otherwise passes the handler to runAsync. The constructor attaches both handlers plus a closed
 * handler, which detaches all three.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class NoClientSettingsInvoker : BaseFormInvoker<INoClientSettings>, INoClientSettings
    {
        public event ClickEventHandler OkClicked;
        public event ClickEventHandler OpenProxySettingsClicked;

        /// <summary>
        /// Attaches three handlers, each matched by a removal in _objGuiInterface_closed; a new
        /// form event needs both lines.
        /// </summary>
        public NoClientSettingsInvoker(INoClientSettings pGuiInterface) : base(pGuiInterface)
        {
            _objGuiInterface.OkClicked += _objGuiInterface_OkClicked;
            _objGuiInterface.OpenProxySettingsClicked += _objGuiInterface_OpenProxySettingsClicked;

            _objGuiInterface.closed += _objGuiInterface_closed;
        }

        private void _objGuiInterface_OpenProxySettingsClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_OpenProxySettingsClicked);
                return;
            }

            if (OpenProxySettingsClicked != null) OpenProxySettingsClicked();
        }

        /// <summary>
        /// Follows the same switch check as the proxy handler; with no subscriber, an OK click does
        /// nothing here.
        /// </summary>
        private void _objGuiInterface_OkClicked()
        {
            var threadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(_objGuiInterface_OkClicked);
                return;
            }

            if (OkClicked != null) OkClicked();
        }

        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.OkClicked -= _objGuiInterface_OkClicked;
            _objGuiInterface.OpenProxySettingsClicked -= _objGuiInterface_OpenProxySettingsClicked;

            _objGuiInterface.closed -= _objGuiInterface_closed;
        }
    }
}
