/*
 * Wraps an ILogon view so that each crossing between the view and the rest of the program is
 * routed through a thread switcher. The view's four user actions (logon, logoff, forgot password,
 * add account) are caught by private handlers, checked against a switcher built on MainSwitcher,
 * and re-raised as this object's own events. Calls coming in through the ILogon methods go the
 * other way: each is checked against a switcher built on GuiSwitcher and then forwarded unchanged
 * to the wrapped view. The handlers attached in the constructor are removed when the view raises
 * closed.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
	/// <summary>
	/// Implements ILogon itself, so callers can use it in place of the wrapped view, which is
	/// reached through the inherited _objGuiInterface.
	/// </summary>
	public class LogonInvoker : BaseFormInvoker<ILogon>, ILogon
	{
		public LogonInvoker(ILogon pGuiInterface)
			: base(pGuiInterface)
		{
			// The -= lines in _objGuiInterface_closed must list these same five handlers, or the
			// view keeps delegates pointing at this invoker after it closes.
			_objGuiInterface.forgotPasswordClicked += _objGuiInterface_forgotPasswordClicked;
			_objGuiInterface.logonClicked += _objGuiInterface_logonClicked;
			_objGuiInterface.logoffClicked += _objGuiInterface_logoffClicked;
			_objGuiInterface.closed += _objGuiInterface_closed;
			_objGuiInterface.addAccountClicked += _objGuiInterface_addAccountClicked;
		}

		/// <summary>
		/// Removes every handler added in the constructor, including this one, so the view's later
		/// events are no longer relayed. The ILogon methods below still forward to the view after
		/// this.
		/// </summary>
		void _objGuiInterface_closed(IForm sender)
		{
			_objGuiInterface.forgotPasswordClicked -= _objGuiInterface_forgotPasswordClicked;
			_objGuiInterface.logonClicked -= _objGuiInterface_logonClicked;
			_objGuiInterface.logoffClicked -= _objGuiInterface_logoffClicked;
			_objGuiInterface.closed -= _objGuiInterface_closed;
			_objGuiInterface.addAccountClicked -= _objGuiInterface_addAccountClicked;
		}

		/// <summary>
		/// Raised with email, password, two-factor code and remember flag, in the order the view
		/// passed them.
		/// </summary>
		public event genericEventHandler<string, string, string, bool> logonClicked;

		public event genericEventHandler<string> logoffClicked;

		public event genericEventHandler<string> forgotPasswordClicked;

		public event genericEventHandler addAccountClicked;

		/// <summary>
		/// Same pattern in all four relay handlers. When SwitchRequired is true, the handler passes
		/// itself and its arguments to runAsync and returns, so the event below fires only on a
		/// pass where no switch is reported. Example: a click arrives, SwitchRequired is true,
		/// runAsync re-enters this method through MainSwitcher, and that pass raises logonClicked.
		/// </summary>
		void _objGuiInterface_logonClicked(string pEmail, string pPassword, string pTwoFactorCode, bool pRemember)
		{
			TypeSafeAsyncThreadSwitcher<string, string, string, bool> oTSATS = new TypeSafeAsyncThreadSwitcher<string, string, string, bool>(MainSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(_objGuiInterface_logonClicked, pEmail, pPassword, pTwoFactorCode, pRemember);
				return;
			}

			// If nothing has subscribed, the click is dropped and nothing is kept for later.
			if(logonClicked != null)
				logonClicked(pEmail, pPassword, pTwoFactorCode, pRemember);
		}

		void _objGuiInterface_logoffClicked(string pEmail)
		{
			TypeSafeAsyncThreadSwitcher<string> oTSATS = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(_objGuiInterface_logoffClicked, pEmail);
				return;
			}

			if(logoffClicked != null)
				logoffClicked(pEmail);
		}

		void _objGuiInterface_forgotPasswordClicked(string pEmail)
		{
			TypeSafeAsyncThreadSwitcher<string> oTSATS = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(_objGuiInterface_forgotPasswordClicked, pEmail);
				return;
			}

			if(forgotPasswordClicked != null)
				forgotPasswordClicked(pEmail);
		}

		/// <summary>
		/// Uses the non-generic switcher because addAccountClicked carries no arguments.
		/// </summary>
		void _objGuiInterface_addAccountClicked()
		{
			TypeSafeAsyncThreadSwitcher oTSATS = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(_objGuiInterface_addAccountClicked);
				return;
			}

			if(addAccountClicked != null)
				addAccountClicked();
		}

		/// <summary>
		/// Same pattern in every setter below, but built on GuiSwitcher: re-enter through runAsync
		/// while a switch is required, otherwise pass the arguments straight to the view's method
		/// of the same name.
		/// </summary>
		public void SetAccounts(System.Collections.Generic.Dictionary<string, GUILogonState> lstEmails)
		{
			TypeSafeAsyncThreadSwitcher<System.Collections.Generic.Dictionary<string, GUILogonState>> oTSATS = new TypeSafeAsyncThreadSwitcher<System.Collections.Generic.Dictionary<string, GUILogonState>>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(SetAccounts, lstEmails);
				return;
			}

			_objGuiInterface.SetAccounts(lstEmails);
		}

		public void AddAccount(string pEmail, GUILogonState pLogonState)
		{
			TypeSafeAsyncThreadSwitcher<string, GUILogonState> oTSATS = new TypeSafeAsyncThreadSwitcher<string, GUILogonState>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(AddAccount, pEmail, pLogonState);
				return;
			}

			_objGuiInterface.AddAccount(pEmail, pLogonState);
		}

		public void RemoveAccount(string pEmail)
		{
			TypeSafeAsyncThreadSwitcher<string> oTSATS = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(RemoveAccount, pEmail);
				return;
			}

			_objGuiInterface.RemoveAccount(pEmail);
		}

		public void SetPassword(string pEmail, string pPassword)
		{
			TypeSafeAsyncThreadSwitcher<string, string> oTSATS = new TypeSafeAsyncThreadSwitcher<string, string>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(SetPassword, pEmail, pPassword);
				return;
			}

			_objGuiInterface.SetPassword(pEmail, pPassword);
		}

		public void SetLogonStatus(string pEmail, GUILogonState pState)
		{
			TypeSafeAsyncThreadSwitcher<string, GUILogonState> oTSATS = new TypeSafeAsyncThreadSwitcher<string, GUILogonState>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(SetLogonStatus, pEmail, pState);
				return;
			}

			_objGuiInterface.SetLogonStatus(pEmail, pState);
		}

		public void SetRememberPassword(string pEmail, bool pRemember)
		{
			TypeSafeAsyncThreadSwitcher<string, bool> oTSATS = new TypeSafeAsyncThreadSwitcher<string, bool>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(SetRememberPassword, pEmail, pRemember);
				return;
			}

			_objGuiInterface.SetRememberPassword(pEmail, pRemember);
		}

		public void AllowRememberPassword(string pEmail, bool pRemember)
		{
			TypeSafeAsyncThreadSwitcher<string, bool> oTSATS = new TypeSafeAsyncThreadSwitcher<string, bool>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(AllowRememberPassword, pEmail, pRemember);
				return;
			}

			_objGuiInterface.AllowRememberPassword(pEmail, pRemember);
		}

		public void SetHideAddAccount(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> oTSATS = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(SetHideAddAccount, pValue);
				return;
			}

			_objGuiInterface.SetHideAddAccount(pValue);
		}

		public void SetUseComputerCredentials(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> oTSATS = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(SetUseComputerCredentials, pValue);
				return;
			}

			_objGuiInterface.SetUseComputerCredentials(pValue);
		}

		public void SetUsername(string pEmail, string pUsername)
		{
			TypeSafeAsyncThreadSwitcher<string, string> oTSATS = new TypeSafeAsyncThreadSwitcher<string, string>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(SetUsername, pEmail, pUsername);
				return;
			}

			_objGuiInterface.SetUsername(pEmail, pUsername);
		}

		public void UseUsername(string pEmail, bool pShowUsername)
		{
			TypeSafeAsyncThreadSwitcher<string, bool> oTSATS = new TypeSafeAsyncThreadSwitcher<string, bool>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(UseUsername, pEmail, pShowUsername);
				return;
			}

			_objGuiInterface.UseUsername(pEmail, pShowUsername);
		}

		public void SetUseTwoFactorAuth(string pEmail, bool pShowTwoFactorAuth)
		{
			TypeSafeAsyncThreadSwitcher<string, bool> oTSATS = new TypeSafeAsyncThreadSwitcher<string, bool>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(SetUseTwoFactorAuth, pEmail, pShowTwoFactorAuth);
				return;
			}

			_objGuiInterface.SetUseTwoFactorAuth(pEmail, pShowTwoFactorAuth);
		}

		/// <summary>
		/// Uses TypeSafeThreadSwitcher and run instead of runAsync, and returns run's result, so
		/// the caller gets the view's value even when a switch was needed.
		/// </summary>
		public string GetUsername(string pEmail)
		{
			TypeSafeThreadSwitcher<string, string> oTSTS = new TypeSafeThreadSwitcher<string, string>(GuiSwitcher);
			if(oTSTS.SwitchRequired)
			{
				return oTSTS.run(GetUsername, pEmail);
			}
			
			return _objGuiInterface.GetUsername(pEmail);
		}

		public void AllowForgotPassword(string pEmail, bool pAllow)
		{
			TypeSafeAsyncThreadSwitcher<string, bool> oTSATS = new TypeSafeAsyncThreadSwitcher<string, bool>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(AllowForgotPassword, pEmail, pAllow);
				return;
			}

			_objGuiInterface.AllowForgotPassword(pEmail, pAllow);
		}

		public void SetSamlFormAuth(string pEmail, bool useFormAuth)
		{
			TypeSafeAsyncThreadSwitcher<string, bool> oTSATS = new TypeSafeAsyncThreadSwitcher<string, bool>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(SetSamlFormAuth, pEmail, useFormAuth);
				return;
			}

			_objGuiInterface.SetSamlFormAuth(pEmail, useFormAuth);
		}

		/// <summary>
		/// Forwards the email unchanged, like the other GuiSwitcher setters.
		/// </summary>
		public void ClearTwoFactorAuthCode(string email)
		{
			TypeSafeAsyncThreadSwitcher<string> oTSATS = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if(oTSATS.SwitchRequired)
			{
				oTSATS.runAsync(ClearTwoFactorAuthCode, email);
				return;
			}

			_objGuiInterface.ClearTwoFactorAuthCode(email);
		}
	}
}
