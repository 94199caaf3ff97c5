/*
 * Wraps an IIgnores form behind the same interface. Five form events are re-raised to this class's
 * subscribers after a MainSwitcher check: ok, cancel, and the add, delete and status change of a
 * quick ignore. Four setters push values into the form after a GuiSwitcher check. The
 * constructor's subscriptions and the closed handler's removals form one matched set, so an event
 * added to one list must also be added to the other.
 */
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using Threading;
namespace BelnoZo.Presentation.Invokers
{
	public class IgnoresInvoker : BaseFormInvoker<IIgnores>, IIgnores
	{
		public IgnoresInvoker(IIgnores pGuiInterface) : base(pGuiInterface)
		{
			_objGuiInterface.cancelClicked += _objGuiInterface_cancelClicked;
			_objGuiInterface.okClicked += _objGuiInterface_okClicked;

			// These three events carry data, so their handlers use the generic switchers typed on
			// their parameters.
			_objGuiInterface.addQuickIgnoreClicked += _objGuiInterface_addQuickIgnoreClicked;
			_objGuiInterface.deleteQuickIgnoreClicked += _objGuiInterface_deleteQuickIgnoreClicked;
			_objGuiInterface.quickIgnoreStatusChanged += _objGuiInterface_quickIgnoreStatusChanged;

			_objGuiInterface.closed += _objGuiInterface_closed;
		}

		// automatically detacks handlers
		private void _objGuiInterface_closed(IForm sender)
		{
			_objGuiInterface.cancelClicked -= _objGuiInterface_cancelClicked;
			_objGuiInterface.okClicked -= _objGuiInterface_okClicked;

			_objGuiInterface.addQuickIgnoreClicked -= _objGuiInterface_addQuickIgnoreClicked;
			_objGuiInterface.deleteQuickIgnoreClicked -= _objGuiInterface_deleteQuickIgnoreClicked;
			_objGuiInterface.quickIgnoreStatusChanged -= _objGuiInterface_quickIgnoreStatusChanged;

			// The closed handler is detached after all the others, so it stays attached until it
			// has finished the cleanup.
			_objGuiInterface.closed -= _objGuiInterface_closed;
		}

		public event ClickEventHandler okClicked;

		private void _objGuiInterface_okClicked()
		{
			TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(_objGuiInterface_okClicked);
				return;
			}

			if (okClicked != null)
				okClicked();
		}
	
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
		
		public event genericEventHandler<string> addQuickIgnoreClicked;

		/// <summary>
		/// pValue is forwarded unchanged. Empty or duplicate values are not filtered here, so
		/// subscribers must handle them.
		/// </summary>
		private void _objGuiInterface_addQuickIgnoreClicked(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(_objGuiInterface_addQuickIgnoreClicked, pValue);
				return;
			}

			if (addQuickIgnoreClicked != null)
				addQuickIgnoreClicked(pValue);
		}

		public event genericEventHandler<string> deleteQuickIgnoreClicked;

		/// <summary>
		/// Like the add handler, this does not check whether the value is present; it only moves
		/// the event through MainSwitcher.
		/// </summary>
		private void _objGuiInterface_deleteQuickIgnoreClicked(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(_objGuiInterface_deleteQuickIgnoreClicked, pValue);
				return;
			}

			if (deleteQuickIgnoreClicked != null)
				deleteQuickIgnoreClicked(pValue);
		}

		public event genericEventHandler<string, bool> quickIgnoreStatusChanged;

		/// <summary>
		/// Both arguments go through runAsync together, so a subscriber always receives the pattern
		/// along with the flag the form raised with it.
		/// </summary>
		private void _objGuiInterface_quickIgnoreStatusChanged(string pPattern, bool pActive)
		{
			TypeSafeAsyncThreadSwitcher<string, bool> objSwitcher = new TypeSafeAsyncThreadSwitcher<string, bool>(MainSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(_objGuiInterface_quickIgnoreStatusChanged, pPattern, pActive);
				return;
			}

			if (quickIgnoreStatusChanged != null)
				quickIgnoreStatusChanged(pPattern, pActive);
		}
		
		/// <summary>
		/// The whole dictionary is sent to the form in one call. The invoker does not inspect or
		/// merge it, and a null argument is passed on as null.
		/// </summary>
		public void setQuickIgnores(Dictionary<string, bool> pValue)
		{
			TypeSafeAsyncThreadSwitcher<Dictionary<string, bool>> objSwitcher = new TypeSafeAsyncThreadSwitcher<Dictionary<string, bool>>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(setQuickIgnores, pValue);
				return;
			}

			_objGuiInterface.setQuickIgnores(pValue);
		}

        public void setWorkspaceLabel(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(setWorkspaceLabel, pValue);
				return;
			}

			_objGuiInterface.setWorkspaceLabel(pValue);
	    }

        public void setInitialBrowsePath(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(setInitialBrowsePath, pValue);
				return;
			}

			_objGuiInterface.setInitialBrowsePath(pValue);
	    }

        /// <summary>
        /// This passes one string through GuiSwitcher. Within this class it has no link to the
        /// dictionary sent by setQuickIgnores.
        /// </summary>
        public void setQuickIgnore(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(setQuickIgnore, pValue);
				return;
			}

			_objGuiInterface.setQuickIgnore(pValue);
	    }

	}
}
