/*
 * Wraps an IGetLink form behind the same interface. The form's copyToClipboardClicked and
 * cancelClicked events are moved through MainSwitcher before this class re-raises them, and
 * SetName reaches the form through GuiSwitcher. Handlers attached in the constructor are removed
 * when the form raises closed.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;
namespace BelnoZo.Presentation.Invokers
{
	public class GetLinkInvoker : BaseFormInvoker<IGetLink>, IGetLink
	{
		public GetLinkInvoker(IGetLink pGuiInterface) : base(pGuiInterface)
		{
			_objGuiInterface.cancelClicked += _objGuiInterface_cancelClicked;
			_objGuiInterface.copyToClipboardClicked += _objGuiInterface_copyToClipboardClicked;

			_objGuiInterface.closed += _objGuiInterface_closed;
		}

		// automatically detacks handlers
		private void _objGuiInterface_closed(IForm sender)
		{
			_objGuiInterface.cancelClicked -= _objGuiInterface_cancelClicked;
			_objGuiInterface.copyToClipboardClicked -= _objGuiInterface_copyToClipboardClicked;

			_objGuiInterface.closed -= _objGuiInterface_closed;
		}

		/// <summary>
		/// The six values from the form are carried in the same order. The invoker neither checks
		/// nor changes them, so, for example, zero days or a null password reaches subscribers
		/// exactly as given.
		/// </summary>
		public event genericEventHandler<int, int, bool, string, string, bool> copyToClipboardClicked;

		private void _objGuiInterface_copyToClipboardClicked(int pExpiryDays, int pExpiryDownloads, bool pNotify, string pAccessPassword, string pAccessType, bool pRequireIdent)
		{
			TypeSafeAsyncThreadSwitcher<int, int, bool, string, string, bool> objSwitcher = new TypeSafeAsyncThreadSwitcher<int, int, bool, string, string, bool>(MainSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				// All six arguments are handed to the switcher, so the re-raised event sees
				// exactly what the form sent.
				objSwitcher.runAsync(_objGuiInterface_copyToClipboardClicked, pExpiryDays, pExpiryDownloads, pNotify, pAccessPassword, pAccessType, pRequireIdent);
				return;
			}

			if (copyToClipboardClicked != null)
				copyToClipboardClicked(pExpiryDays, pExpiryDownloads, pNotify, pAccessPassword, pAccessType, pRequireIdent);
		}

		public event genericEventHandler cancelClicked;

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
		/// SetName uses the same GuiSwitcher hand-over as the setters of the other invokers.
		/// </summary>
		public void SetName(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objSwitcher.SwitchRequired)
			{
				objSwitcher.runAsync(SetName, pValue);
				return;
			}

			_objGuiInterface.SetName(pValue);
	    }
	}
}
