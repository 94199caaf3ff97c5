/*
 * Places itself between a remove-guests view and its callers by implementing IRemoveGuests and
 * forwarding to a wrapped IRemoveGuests. The view's removeClicked and cancelClicked are routed
 * through a MainSwitcher-based switcher and then raised again as this object's events. Setting the
 * file server label or the address list, and reading the selected addresses, goes through a
 * GuiSwitcher-based switcher first. Subscriptions made in the constructor last until the view
 * raises closed.
 */
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using Utilities;
using Utilities.Threading;


namespace BelnoZo.Presentation.Invokers
{
    public class RemoveGuestsInvoker : BaseFormInvoker<IRemoveGuests>, IRemoveGuests
    {
		public RemoveGuestsInvoker(IRemoveGuests pGuiInterface) : base(pGuiInterface)
		{
            _objGuiInterface.removeClicked += new ClickEventHandler(_objGuiInterface_removeClicked);
            _objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
		}

        #region closed event
        /// <summary>
        /// Removes all three handlers, including this one, so a closed view stops calling into the
        /// invoker. The fresh delegate instances compare equal to the ones added earlier because
        /// they have the same target and method.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.removeClicked -= new ClickEventHandler(_objGuiInterface_removeClicked);
            _objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        }
        #endregion
		
		#region event definitions
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler removeClicked;
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler cancelClicked;
		#endregion

        #region IRemoveGuests Members

        /// <summary>
        /// The method re-enters itself through runAsync when a switch is needed and returns without
        /// raising anything. removeClicked is raised only on a call where SwitchRequired is false.
        /// </summary>
        public void _objGuiInterface_removeClicked()
        {

            TypeSafeAsyncThreadSwitcher objCodeMarshaller = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objCodeMarshaller.SwitchRequired)
            {
                objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_removeClicked));
                return;
            }

            if (this.removeClicked != null)
            {
                this.removeClicked();
            }

        }


        public void _objGuiInterface_cancelClicked()
		{
			TypeSafeAsyncThreadSwitcher objCodeMarshaller = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_cancelClicked));
				return;
			}
			
			if (this.cancelClicked != null)
			{
				this.cancelClicked();
			}
		}
        
        /// <summary>
        /// When a switch is required, the method returns before the view has been updated, because
        /// runAsync is given the value and the method returns right after.
        /// </summary>
        public void SetFileserverLabel(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> objCodeMarshaller = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (objCodeMarshaller.SwitchRequired)
            {
                objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(SetFileserverLabel), pValue);
                return;
            }

            this._objGuiInterface.SetFileserverLabel(pValue);
        }

        public void SetEmailAddresses(List<string> pValue)
        {
            TypeSafeAsyncThreadSwitcher<List<string>> objCodeMarshaller = new TypeSafeAsyncThreadSwitcher<List<string>>(GuiSwitcher);
            if (objCodeMarshaller.SwitchRequired)
            {
                objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher<List<string>>.func(SetEmailAddresses), pValue);
                return;
            }

            this._objGuiInterface.SetEmailAddresses(pValue);
        }

        /// <summary>
        /// run returns the list that the re-invoked call gets from the view, so the caller waits
        /// for that result rather than getting control back early as the Set methods do.
        /// </summary>
        public List<string> getSelectedEmailAddresses()
        {
            TypeSafeThreadSwitcher<List<string>> objCodeMarshaller = new TypeSafeThreadSwitcher<List<string>>(GuiSwitcher);
            if (objCodeMarshaller.SwitchRequired)
            {
                return objCodeMarshaller.run(new TypeSafeThreadSwitcher<List<string>>.func(getSelectedEmailAddresses));
            }

            return this._objGuiInterface.getSelectedEmailAddresses();
        }

        #endregion
	}
}
