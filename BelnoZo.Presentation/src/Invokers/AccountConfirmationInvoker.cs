/*
 * Wraps the account-confirmation view for cross-thread use. View calls are marshalled to the GUI
 * switcher and view clicks to the main switcher. Its three click events, resend, continue and help
 * link, are re-raised to listeners of this invoker. When the view raises closed, every handler is
 * detached, including the closed handler itself.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
	public class AccountConfirmationInvoker : BelnoZo.Presentation.Invokers.BaseFormInvoker<BelnoZo.Presentation.Interfaces.IAccountConfirmation>, BelnoZo.Presentation.Interfaces.IAccountConfirmation, BelnoZo.Presentation.Interfaces.IForm
	{
		/// <summary>
		/// Hooks the three click events and the closed event. The closed handler must stay in this
		/// list, or the detach step never runs.
		/// </summary>
		public AccountConfirmationInvoker(IAccountConfirmation pGuiInterface)
			: base(pGuiInterface)
		{
			_objGuiInterface.resendConfirmationClicked += AccountConfirmationInvoker_resendConfirmationClicked;
			_objGuiInterface.continueClicked += AccountConfirmationInvoker_continueClicked;
			_objGuiInterface.helpLinkClicked += AccountConfirmationInvoker_helpLinkClicked;
			_objGuiInterface.closed += _objGuiInterface_closed;
		}

		/// <summary>
		/// Removes every subscription the constructor made, so that the view's events no longer
		/// reference this invoker after it closes. Removing a handler that is already gone does
		/// nothing.
		/// </summary>
		private void _objGuiInterface_closed(IForm sender)
		{
			_objGuiInterface.resendConfirmationClicked -= AccountConfirmationInvoker_resendConfirmationClicked;
			_objGuiInterface.continueClicked -= AccountConfirmationInvoker_continueClicked;
			_objGuiInterface.helpLinkClicked -= AccountConfirmationInvoker_helpLinkClicked;
			_objGuiInterface.closed -= _objGuiInterface_closed;
		}

		public event ClickEventHandler resendConfirmationClicked;

		public event ClickEventHandler continueClicked;

		public event ClickEventHandler helpLinkClicked;

		/// <summary>
		/// If the click arrives off the main switcher's thread, the handler re-runs itself there
		/// and returns. Otherwise it raises helpLinkClicked, but only when there are subscribers.
		/// </summary>
		private void AccountConfirmationInvoker_helpLinkClicked()
		{
			TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(AccountConfirmationInvoker_helpLinkClicked);
				return;
			}

			if (helpLinkClicked != null)
				helpLinkClicked();
		}

		/// <summary>
		/// This handler is the same as the help-link one, but it relays continueClicked.
		/// </summary>
		private void AccountConfirmationInvoker_continueClicked()
		{
			TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(AccountConfirmationInvoker_continueClicked);
				return;
			}

			if (continueClicked != null)
				continueClicked();
		}

		/// <summary>
		/// This handler is the same again, but it relays resendConfirmationClicked.
		/// </summary>
		private void AccountConfirmationInvoker_resendConfirmationClicked()
		{
			TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(AccountConfirmationInvoker_resendConfirmationClicked);
				return;
			}

			if (resendConfirmationClicked != null)
				resendConfirmationClicked();
		}

		/// <summary>
		/// The int is passed through to the view unchanged. If a switch is required, the call is
		/// re-queued on the GUI switcher with the same value.
		/// </summary>
		public void SetDaysLeft(int pValue)
		{
			TypeSafeAsyncThreadSwitcher<int> objSwitcher =
				new TypeSafeAsyncThreadSwitcher<int>(GuiSwitcher);

			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetDaysLeft, pValue);
				return;
			}

			_objGuiInterface.SetDaysLeft(pValue);
		}

		/// <summary>
		/// Enables or disables resending on the view, using the GUI-thread pattern.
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
