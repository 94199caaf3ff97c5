/*
 * Wraps the About view so it can be driven from any thread. Setters move onto the GUI switcher's
 * thread before touching the view. View click events are moved onto the main switcher's thread and
 * then raised again as this invoker's own events.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
	public class AboutInvoker : BaseFormInvoker<IAbout>, IAbout, IForm
	{
		/// <summary>
		/// Subscribes to the view's two click events so that every click is relayed through the
		/// handlers below.
		/// </summary>
		public AboutInvoker(IAbout pGuiInterface)
			: base(pGuiInterface)
		{
			_objGuiInterface.exportLogsClicked +=
				new ClickEventHandler(_objGuiInterface_exportLogsClicked);
			_objGuiInterface.checkForUpdatesClicked += new ClickEventHandler(_objGuiInterface_checkForUpdatesClicked);
		}

		private void _objGuiInterface_closed(IForm sender)
		{
			_objGuiInterface.exportLogsClicked -= new ClickEventHandler(_objGuiInterface_exportLogsClicked);
			_objGuiInterface.checkForUpdatesClicked -= new ClickEventHandler(_objGuiInterface_checkForUpdatesClicked);
		}

		public event ClickEventHandler exportLogsClicked;

		public event ClickEventHandler checkForUpdatesClicked;

		/// <summary>
		/// When a switch is required, the same call with the same version is handed to the GUI
		/// switcher and this call returns. The view is only updated on the path where no switch is
		/// required.
		/// </summary>
		public void SetVersion(string pVersion)
		{
			TypeSafeAsyncThreadSwitcher<string> objSwitcher =
				new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);

			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetVersion, pVersion);
				return;
			}

			_objGuiInterface.SetVersion(pVersion);
		}

		/// <summary>
		/// Moves the click onto the main switcher's thread, then raises exportLogsClicked. The null
		/// check avoids a NullReferenceException when nobody has subscribed.
		/// </summary>
		private void _objGuiInterface_exportLogsClicked()
		{
			TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(_objGuiInterface_exportLogsClicked);
				return;
			}

			if (exportLogsClicked != null)
				exportLogsClicked();
		}

		private void _objGuiInterface_checkForUpdatesClicked()
		{
			TypeSafeAsyncThreadSwitcher objSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(_objGuiInterface_checkForUpdatesClicked);
				return;
			}

			if (checkForUpdatesClicked != null)
				checkForUpdatesClicked();
		}

		/// <summary>
		/// This follows the same GUI-thread pattern as SetVersion, carrying a bool instead of a
		/// string.
		/// </summary>
		public void SetAllowCheckForUpdates(bool pValue)
		{
			TypeSafeAsyncThreadSwitcher<bool> objSwitcher =
				new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);

			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetAllowCheckForUpdates, pValue);
				return;
			}

			_objGuiInterface.SetAllowCheckForUpdates(pValue);
		}
	}
}
