/*
 * Wraps an IAccessSettings form behind the same interface so that calls and events cross threads
 * through switchers supplied by BaseFormInvoker. Clicks raised by the form are forwarded to this
 * invoker's own okClicked and cancelClicked events via MainSwitcher, while every setter, getter
 * and user-list call is routed to the form via GuiSwitcher. Each method checks SwitchRequired
 * first and, if a switch is needed, hands itself to the switcher with the same arguments and
 * returns; only a call needing no switch reaches the form or the event. The subscriptions made in
 * the constructor are undone when the form raises closed.
 */
using System.Collections.Generic;
using BelnoZo.Presentation.Invokers;
using BelnoZo.Presentation.Interfaces;
using Utilities.Threading;



namespace BelnoZo.Presentation.Invokers
{
	public class AccessSettingsInvoker : BaseFormInvoker<IAccessSettings>, IAccessSettings
	{
        /// <summary>
        /// Raised after the form's OK click has been moved through MainSwitcher; subscribers attach
        /// here rather than to the form.
        /// </summary>
        public event ClickEventHandler okClicked;
		public event ClickEventHandler cancelClicked;
		
        /// <summary>
        /// Subscribes to the form's three events; they stay attached until the form's closed event
        /// removes them.
        /// </summary>
        public AccessSettingsInvoker(IAccessSettings pGuiInterface) : base(pGuiInterface) {
            this._objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
            this._objGuiInterface.okClicked += new ClickEventHandler(_objGuiInterface_okClicked);
            this._objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

		private void _objGuiInterface_closed(IForm sender)
		{
			// A fresh delegate built from the same method and target removes the one added in the
			// constructor, since delegate removal matches by target and method.
			this._objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
			this._objGuiInterface.okClicked -= new ClickEventHandler(_objGuiInterface_okClicked);
			this._objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
		}

		/// <summary>
		/// When no switch is needed, raises okClicked directly; the null check covers the case of
		/// no subscribers, where invoking the null delegate would throw.
		/// </summary>
		private void _objGuiInterface_okClicked()
		{
			TypeSafeAsyncThreadSwitcher lThreadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this._objGuiInterface_okClicked);
				return;
			}
			if (okClicked != null)
			{
				okClicked();
			}
		}

		private void _objGuiInterface_cancelClicked()
		{
			TypeSafeAsyncThreadSwitcher lThreadSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this._objGuiInterface_cancelClicked);
				return;
			}
			if (cancelClicked != null)
			{
				cancelClicked();
			}
		}

		public void setOpenEmail2Folder(bool pValue)
		{
			// Setters go through GuiSwitcher with the async switcher, which returns nothing; the
			// same method and argument are handed over and this call returns right after.
			TypeSafeAsyncThreadSwitcher<bool> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this.setOpenEmail2Folder, pValue);
				return;
			}
			this._objGuiInterface.setOpenEmail2Folder(pValue);
		}

		public void setFileserverLabel(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this.setFileserverLabel, pValue);
				return;
			}
			this._objGuiInterface.setFileserverLabel(pValue);
		}

		public void setHideEmail2FolderSettings(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this.setHideEmail2FolderSettings, pValue);
				return;
			}
			this._objGuiInterface.setHideEmail2FolderSettings(pValue);
		}

		public void setHideAllowInviteSettings(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this.setHideAllowInviteSettings, pValue);
				return;
			}
			this._objGuiInterface.setHideAllowInviteSettings(pValue);
		}

		public void setHideAllowWidgetSettings(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this.setHideAllowWidgetSettings, pValue);
				return;
			}
			this._objGuiInterface.setHideAllowWidgetSettings(pValue);
		}

		public bool getOpenEmail2Folder()
		{
			// Getters use the non-async TypeSafeThreadSwitcher, whose run returns the value read
			// by the re-invoked getter, so the caller still receives the form's answer.
			TypeSafeThreadSwitcher<bool> lThreadSwitcher = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				return lThreadSwitcher.run(this.getOpenEmail2Folder);
			}
			return this._objGuiInterface.getOpenEmail2Folder();
		}

		public Dictionary<string, Dictionary<string, bool>> getUsers()
		{
			TypeSafeThreadSwitcher<Dictionary<string, Dictionary<string, bool>>> lThreadSwitcher = new TypeSafeThreadSwitcher<Dictionary<string, Dictionary<string, bool>>>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				return lThreadSwitcher.run(this.getUsers);
			}
			return this._objGuiInterface.getUsers();
		}

		/// <summary>
		/// All four values, including the access-settings dictionary, are handed to the switcher
		/// together so the form receives them in one addUser call.
		/// </summary>
		public void addUser(string pEmail, string pName, GUIUserStatus pStatus, Dictionary<string, bool> pAccessSettings)
		{
			TypeSafeAsyncThreadSwitcher<string, string, GUIUserStatus, Dictionary<string, bool>> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<string, string, GUIUserStatus, Dictionary<string, bool>>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this.addUser, pEmail, pName, pStatus, pAccessSettings);
				return;
			}
			this._objGuiInterface.addUser(pEmail, pName, pStatus, pAccessSettings);
		}

		public void updateUser(string pEmail, string pName, GUIUserStatus pStatus, Dictionary<string, bool> pAccessSettings)
		{
			TypeSafeAsyncThreadSwitcher<string, string, GUIUserStatus, Dictionary<string, bool>> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<string, string, GUIUserStatus, Dictionary<string, bool>>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this.updateUser, pEmail, pName, pStatus, pAccessSettings);
				return;
			}
			this._objGuiInterface.updateUser(pEmail, pName, pStatus, pAccessSettings);
		}

		/// <summary>
		/// Users are picked by email here, the same pEmail value passed to addUser and updateUser.
		/// </summary>
		public void removeUser(string pEmail)
		{
			TypeSafeAsyncThreadSwitcher<string> lThreadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (lThreadSwitcher.SwitchRequired)
			{
				lThreadSwitcher.runAsync(this.removeUser, pEmail);
				return;
			}
			this._objGuiInterface.removeUser(pEmail);
		}
	}
}
