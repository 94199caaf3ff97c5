/*
 * Wraps an IFolderLink form and exposes the same interface, so the rest of the program can talk to
 * the form only through this class. Each call going into the form (setters, getters and
 * autocomplete edits) is checked against GuiSwitcher. When SwitchRequired says a switch is needed,
 * the call is re-issued through that switcher. Each event coming out of the form (ok and cancel)
 * is checked against MainSwitcher before it is raised to this class's own subscribers. The
 * constructor subscribes to the form's events and the form's closed event unsubscribes them all,
 * so the two lists must be kept in step.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;
namespace BelnoZo.Presentation.Invokers
{
	/// <summary>
	/// Because the class both wraps an IFolderLink and implements IFolderLink, it can be handed to
	/// any code that expects the form itself.
	/// </summary>
	public class FolderLinkInvoker : BaseFormInvoker<IFolderLink>, IFolderLink
	{
		public FolderLinkInvoker(IFolderLink pGuiInterface) : base(pGuiInterface)
		{
			// Subscribing here means the form's events reach this invoker from construction on. A
			// handler added here but missing from _objGuiInterface_closed would leave the form
			// holding a reference to this invoker after it closes.
			_objGuiInterface.cancelClicked += _objGuiInterface_cancelClicked;
			_objGuiInterface.okClicked += _objGuiInterface_okClicked;

			// closed is hooked last and removed last, so the cleanup handler stays attached until
			// it has detached everything else.
			_objGuiInterface.closed += _objGuiInterface_closed;
		}

		// automatically detacks handlers
		private void _objGuiInterface_closed(IForm sender)
		{
			_objGuiInterface.cancelClicked -= _objGuiInterface_cancelClicked;
			_objGuiInterface.okClicked -= _objGuiInterface_okClicked;

			// Once the handler has removed itself, a later closed from the same form no longer
			// reaches this invoker.
			_objGuiInterface.closed -= _objGuiInterface_closed;
		}

		/// <summary>
		/// Subscribers attach to this event on the invoker, not to the form's okClicked, so they
		/// are only called after the MainSwitcher check below.
		/// </summary>
		public event ClickEventHandler okClicked;

		private void _objGuiInterface_okClicked()
		{
			// If SwitchRequired is true, the handler passes itself to runAsync and returns. The
			// subscribers are then invoked from the switcher's pass through this method, not from
			// the thread that raised the form's event.
			TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(_objGuiInterface_okClicked);
				return;
			}

			// With no subscribers attached, the click is dropped without error.
			if (okClicked != null)
				okClicked();
		}
	
		/// <summary>
		/// cancelClicked is handed over in the same way as okClicked: it is re-raised only once
		/// SwitchRequired is false for MainSwitcher.
		/// </summary>
		public event ClickEventHandler cancelClicked;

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
		/// Every setter follows one pattern. It builds a switcher on GuiSwitcher, typed on the
		/// argument. If a switch is needed, it passes this same method and pValue to runAsync and
		/// returns without touching the form itself. The form is then called from the switcher's
		/// pass through this method.
		/// </summary>
		public void SetFolderName(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetFolderName, pValue);
				return;
			}

	        // This line is reached directly when SwitchRequired is false, that is, when no
	        // hand-over to GuiSwitcher is needed.
	        _objGuiInterface.SetFolderName(pValue);
		}

        public void SetTo(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetTo, pValue);
				return;
			}

			_objGuiInterface.SetTo(pValue);
	    }

        public void SetMessage(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetMessage, pValue);
				return;
			}

			_objGuiInterface.SetMessage(pValue);
	    }

        /// <summary>
        /// Boolean and int setters use TypeSafeAsyncThreadSwitcher typed on bool or int, matching
        /// the type of pValue, so the method and its argument can be handed over together.
        /// </summary>
        public void SetNotifyMe(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> objSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetNotifyMe, pValue);
				return;
			}

			_objGuiInterface.SetNotifyMe(pValue);
	    }

	    public void SetExpireChecked(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> objSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetExpireChecked, pValue);
				return;
			}

			_objGuiInterface.SetExpireChecked(pValue);
	    }

		public void SetForceFolderLinkExpiry(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> objSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetForceFolderLinkExpiry, pValue);
				return;
			}

			_objGuiInterface.SetForceFolderLinkExpiry(pValue);
		}

        /// <summary>
        /// pValue is passed on unchanged. No range check happens here, so any int, zero or negative
        /// included, reaches the form.
        /// </summary>
        public void SetNumberOfDaysAvailable(int pValue)
		{
			TypeSafeAsyncThreadSwitcher<int> objSwitcher = new TypeSafeAsyncThreadSwitcher<int>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetNumberOfDaysAvailable , pValue);
				return;
			}

			_objGuiInterface.SetNumberOfDaysAvailable(pValue);
	    }

        public void SetNumberOfDownloads(int pValue)
		{
			TypeSafeAsyncThreadSwitcher<int> objSwitcher = new TypeSafeAsyncThreadSwitcher<int>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetNumberOfDownloads, pValue);
				return;
			}

			_objGuiInterface.SetNumberOfDownloads(pValue);
	    }

        public void SetMaxDownloadsChecked(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> objSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetMaxDownloadsChecked, pValue);
				return;
			}

			_objGuiInterface.SetMaxDownloadsChecked(pValue);
	    }

        /// <summary>
        /// pValue is forwarded as is, null included; nothing in this class checks or transforms it.
        /// </summary>
        public void SetPassword(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetPassword, pValue);
				return;
			}

			_objGuiInterface.SetPassword(pValue);
	    }

        public void SetPasswordProtectChecked(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> objSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetPasswordProtectChecked, pValue);
				return;
			}

			_objGuiInterface.SetPasswordProtectChecked(pValue);
	    }

        public void SetHasWriteAccess(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> objSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetHasWriteAccess, pValue);
				return;
			}

			_objGuiInterface.SetHasWriteAccess(pValue);
	    }

        public void SetAllowChangesChecked(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> objSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetAllowChangesChecked, pValue);
				return;
			}

			_objGuiInterface.SetAllowChangesChecked(pValue);
	    }
		
        /// <summary>
        /// As with SetNumberOfDaysAvailable, nothing here ties this value to the others. Any limit
        /// between them is left to the form.
        /// </summary>
        public void SetMaxDaysAvailable(int pValue)
		{
			TypeSafeAsyncThreadSwitcher<int> objSwitcher = new TypeSafeAsyncThreadSwitcher<int>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetMaxDaysAvailable, pValue);
				return;
			}

			_objGuiInterface.SetMaxDaysAvailable(pValue);
	    }

		/// <summary>
		/// Getters must return a value, so they use TypeSafeThreadSwitcher and run instead of
		/// runAsync. Whatever run returns is passed straight back to the caller.
		/// </summary>
		public string GetTo()
		{
			TypeSafeThreadSwitcher<string> objSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
				return objSwitcher.run(GetTo);

			// The form is read directly when no switch is needed.
			return _objGuiInterface.GetTo();
	    }

        public string GetMessage()
		{
			TypeSafeThreadSwitcher<string> objSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
				return objSwitcher.run(GetMessage);

			return _objGuiInterface.GetMessage();
	    }

        public bool GetNotifyMe()
		{
			TypeSafeThreadSwitcher<bool> objSwitcher = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
				return objSwitcher.run(GetNotifyMe);

			return _objGuiInterface.GetNotifyMe();
	    }

        public bool GetExpireChecked()
		{
			TypeSafeThreadSwitcher<bool> objSwitcher = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
				return objSwitcher.run(GetExpireChecked);

			return _objGuiInterface.GetExpireChecked();
	    }

        public int GetNumberOfDownloads()
		{
			TypeSafeThreadSwitcher<int> objSwitcher = new TypeSafeThreadSwitcher<int>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
				return objSwitcher.run(GetNumberOfDownloads);

			return _objGuiInterface.GetNumberOfDownloads();
	    }

        public bool GetMaxDownloadsChecked()
		{
			TypeSafeThreadSwitcher<bool> objSwitcher = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
				return objSwitcher.run(GetMaxDownloadsChecked);

			return _objGuiInterface.GetMaxDownloadsChecked();
	    }

        public int GetNumberOfDaysAvailable()
		{
			TypeSafeThreadSwitcher<int> objSwitcher = new TypeSafeThreadSwitcher<int>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
				return objSwitcher.run(GetNumberOfDaysAvailable);

			return _objGuiInterface.GetNumberOfDaysAvailable();
	    }

        public string GetPassword()
		{
			TypeSafeThreadSwitcher<string> objSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
				return objSwitcher.run(GetPassword);

			return _objGuiInterface.GetPassword();
	    }

        public bool GetPasswordProtectChecked()
		{
			TypeSafeThreadSwitcher<bool> objSwitcher = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
				return objSwitcher.run(GetPasswordProtectChecked);

			return _objGuiInterface.GetPasswordProtectChecked();
	    }

        public bool GetAllowChangesChecked()
		{
			TypeSafeThreadSwitcher<bool> objSwitcher = new TypeSafeThreadSwitcher<bool>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
				return objSwitcher.run(GetAllowChangesChecked);

			return _objGuiInterface.GetAllowChangesChecked();
	    }

	    /// <summary>
	    /// pDisplayName goes through GuiSwitcher in the same way as the setters. Whether an entry
	    /// matches is decided by the form, not here.
	    /// </summary>
	    public void RemoveAutoCompleteEntry(string pDisplayName)
		{
			TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(RemoveAutoCompleteEntry, pDisplayName);
				return;
			}

			_objGuiInterface.RemoveAutoCompleteEntry(pDisplayName);
	    }

	    /// <summary>
	    /// This method takes no argument, so it uses the non-generic switcher like the click
	    /// handlers do. It is still bound to GuiSwitcher, because the call goes into the form.
	    /// </summary>
	    public void ClearAutoCompleteEntries()
		{
			TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(ClearAutoCompleteEntries);
				return;
			}

			_objGuiInterface.ClearAutoCompleteEntries();
	    }
	}
}
