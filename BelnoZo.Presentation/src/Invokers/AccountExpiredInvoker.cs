/*
 * Wraps the account-expired view so that other threads can use it safely. Its cancel and
 * resend-email clicks are moved to the main switcher's thread and raised again as this invoker's
 * events. Setters for the email address and the resend permission reach the view only on the GUI
 * switcher's thread. Closing the view detaches all three subscriptions.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
	public class AccountExpiredInvoker : BelnoZo.Presentation.Invokers.BaseFormInvoker<BelnoZo.Presentation.Interfaces.IAccountExpired>, BelnoZo.Presentation.Interfaces.IAccountExpired, BelnoZo.Presentation.Interfaces.IForm
	{
		public AccountExpiredInvoker(IAccountExpired pGuiInterface)
			: base(pGuiInterface)
		{
			// The closed subscription is what lets the two click subscriptions be removed later.
			_objGuiInterface.cancelClicked += _objGuiInterface_cancelClicked;
			_objGuiInterface.resendConfirmationEmail += _objGuiInterface_resendConfirmationEmail;
			_objGuiInterface.closed += _objGuiInterface_closed;
		}

		/// <summary>
		/// Detaches both click handlers and then this handler itself, so the view keeps no
		/// reference to this invoker.
		/// </summary>
		private void _objGuiInterface_closed(IForm sender)
		{
			_objGuiInterface.cancelClicked -= _objGuiInterface_cancelClicked;
			_objGuiInterface.resendConfirmationEmail -= _objGuiInterface_resendConfirmationEmail;
			_objGuiInterface.closed -= _objGuiInterface_closed;
		}

		public event ClickEventHandler cancelClicked;

		public event ClickEventHandler resendConfirmationEmail;

		/// <summary>
		/// Runs on the main switcher's thread, re-queuing itself when needed, then raises
		/// resendConfirmationEmail if it has subscribers.
		/// </summary>
		private void _objGuiInterface_resendConfirmationEmail()
		{
			TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(_objGuiInterface_resendConfirmationEmail);
				return;
			}

			if (resendConfirmationEmail != null)
				resendConfirmationEmail();
		}

		/// <summary>
		/// This handler follows the same main-thread relay as above, but for cancelClicked.
		/// </summary>
		private void _objGuiInterface_cancelClicked()
		{
			TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(_objGuiInterface_cancelClicked);
				return;
			}

			if (cancelClicked != null)
				cancelClicked();

		}

		/// <summary>
		/// Forwards the address string to the view on the GUI switcher's thread. A null address is
		/// passed on unchanged.
		/// </summary>
		public void SetEmailAddress(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objSwitcher =
				new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);

			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetEmailAddress, pValue);
				return;
			}

			_objGuiInterface.SetEmailAddress(pValue);
		}

		/// <summary>
		/// If a switch is required, the call is re-run on the GUI switcher with the same bool. Only
		/// after that does the view receive it.
		/// </summary>
		public void SetAllowResendConfirmation(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> objSwitcher =
				new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);

			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetAllowResendConfirmation, pValue);
				return;
			}

			_objGuiInterface.SetAllowResendConfirmation(pValue);
		}
	}
}
