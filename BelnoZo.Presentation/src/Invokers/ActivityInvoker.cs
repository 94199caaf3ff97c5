/*
 * Wraps the activity view for use across threads. Clear, pause and resume clicks are moved to the
 * main switcher's thread and raised again as this invoker's events. Adding text, clearing text and
 * setting the workspace label are forwarded to the view only on the GUI switcher's thread. The
 * closed event removes all subscriptions.
 */
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Invokers
{
	public class ActivityInvoker : BelnoZo.Presentation.Invokers.BaseFormInvoker<BelnoZo.Presentation.Interfaces.IActivity>, BelnoZo.Presentation.Interfaces.IActivity, BelnoZo.Presentation.Interfaces.IForm
	{
		public ActivityInvoker(IActivity pGuiInterface)
			: base(pGuiInterface)
		{
			// These handlers are wrapped explicitly in ClickEventHandler here but removed by
			// method group on close. Both forms create equal delegates for the same target and
			// method, so the removal still matches.
			_objGuiInterface.clearClicked += new BelnoZo.Presentation.Interfaces.ClickEventHandler(
				_objGuiInterface_clearClicked);
			_objGuiInterface.pauseClicked += new BelnoZo.Presentation.Interfaces.ClickEventHandler(
				_objGuiInterface_pauseClicked);
			_objGuiInterface.resumeClicked += new BelnoZo.Presentation.Interfaces.ClickEventHandler(
				_objGuiInterface_resumeClicked);
			_objGuiInterface.closed +=
				_objGuiInterface_closed;
		}

		/// <summary>
		/// Unsubscribes the three click handlers and itself, ending the view's hold on this
		/// invoker.
		/// </summary>
		private void _objGuiInterface_closed(IForm sender)
		{
			_objGuiInterface.clearClicked -= _objGuiInterface_clearClicked;
			_objGuiInterface.pauseClicked -= _objGuiInterface_pauseClicked;
			_objGuiInterface.resumeClicked -= _objGuiInterface_resumeClicked;
			_objGuiInterface.closed -= _objGuiInterface_closed;
		}

		public event BelnoZo.Presentation.Interfaces.ClickEventHandler clearClicked;

		public event BelnoZo.Presentation.Interfaces.ClickEventHandler pauseClicked;

		public event BelnoZo.Presentation.Interfaces.ClickEventHandler resumeClicked;

		/// <summary>
		/// The handler re-queues itself on the main switcher when a switch is required. On the main
		/// thread it raises clearClicked, but only when there are subscribers.
		/// </summary>
		private void _objGuiInterface_clearClicked()
		{
			Threading.TypeSafeAsyncThreadSwitcher objSwitcher =
				new Threading.TypeSafeAsyncThreadSwitcher(MainSwitcher);

			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(_objGuiInterface_clearClicked);
				return;
			}

			if (clearClicked != null)
				clearClicked();
		}

		/// <summary>
		/// This handler is the same relay as clearClicked, but for resumeClicked.
		/// </summary>
		private void _objGuiInterface_resumeClicked()
		{
			Threading.TypeSafeAsyncThreadSwitcher objSwitcher =
				new Threading.TypeSafeAsyncThreadSwitcher(MainSwitcher);

			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(_objGuiInterface_resumeClicked);
				return;
			}

			if (resumeClicked != null)
				resumeClicked();
		}

		/// <summary>
		/// This handler is the same relay again, but for pauseClicked.
		/// </summary>
		private void _objGuiInterface_pauseClicked()
		{
			Threading.TypeSafeAsyncThreadSwitcher objSwitcher =
				new Threading.TypeSafeAsyncThreadSwitcher(MainSwitcher);

			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(_objGuiInterface_pauseClicked);
				return;
			}

			if (pauseClicked != null)
				pauseClicked();
		}

		/// <summary>
		/// Each call is forwarded to the view as one text addition, after the call moves to the GUI
		/// switcher's thread if needed.
		/// </summary>
		public void AddText(string pValue)
		{
			Threading.TypeSafeAsyncThreadSwitcher<string> objSwitcher =
				new Threading.TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);

			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(AddText, pValue);
				return;
			}

			_objGuiInterface.AddText(pValue);
		}

		/// <summary>
		/// The label string reaches the view only on the GUI switcher's thread.
		/// </summary>
		public void setWorkspaceLabel(string pValue)
		{
			Threading.TypeSafeAsyncThreadSwitcher<string> objSwitcher =
				new Threading.TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);

			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(setWorkspaceLabel, pValue);
				return;
			}

			_objGuiInterface.setWorkspaceLabel(pValue);
		}

		/// <summary>
		/// Uses the non-generic switcher because there is no argument to carry, but it still
		/// targets the GUI switcher rather than the main one.
		/// </summary>
		public void ClearText()
		{
			Threading.TypeSafeAsyncThreadSwitcher objSwitcher =
				new Threading.TypeSafeAsyncThreadSwitcher(GuiSwitcher);

			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(ClearText);
				return;
			}

			_objGuiInterface.ClearText();
		}
	}
}
