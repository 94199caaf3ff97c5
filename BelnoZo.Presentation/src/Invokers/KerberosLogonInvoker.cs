/*
 * Lets code on any thread set and read the username on a Kerberos logon form. SetUsername is
 * queued onto the GuiSwitcher thread without waiting, while GetUsername blocks until the form
 * returns its value.
 */
namespace BelnoZo.Presentation.Invokers
{
    using BelnoZo.Presentation.Interfaces;
    using Utilities;
    using Utilities.Threading;

    public class KerberosLogonInvoker : BaseFormInvoker<IKerberosLogon>, IKerberosLogon
    {
        public KerberosLogonInvoker(IKerberosLogon pGuiInterface) : base(pGuiInterface)
        {
            // Only the closed event is wired, because this form raises no clicks for the invoker
            // to relay.
            _objGuiInterface.closed += _objGuiInterface_closed;
        }

        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.closed -= _objGuiInterface_closed;
        }

        #region IKerberosLogon Members

        public void SetUsername(string pUsername)
        {
            TypeSafeAsyncThreadSwitcher<string> _objGuiSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                _objGuiSwitcher.runAsync(SetUsername, pUsername);
                return;
            }

            _objGuiInterface.SetUsername(pUsername);
        }

        public string GetUsername()
        {
            TypeSafeThreadSwitcher<string> _objGuiSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (_objGuiSwitcher.SwitchRequired)
            {
                // The caller waits here until GetUsername, run again on the GUI thread, has read
                // the form.
                return _objGuiSwitcher.run(GetUsername);
            }

            return _objGuiInterface.GetUsername();
        }

        #endregion
    }
}
