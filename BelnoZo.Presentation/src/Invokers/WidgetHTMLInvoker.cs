/*
 * Wraps an HTML widget view behind IWidgetHTML. The view's closeClicked is re-raised from this
 * object after going through a MainSwitcher-based switcher. The widget link, width and height are
 * applied to the view through a GuiSwitcher-based switcher. Both subscriptions are made in the
 * constructor and removed when the view raises closed.
 */
using BelnoZo.Presentation.Interfaces;
using Utilities;
using Utilities.Threading;


namespace BelnoZo.Presentation.Invokers
{
	public class WidgetHTMLInvoker : BaseFormInvoker<IWidgetHTML>, IWidgetHTML
	{
		public WidgetHTMLInvoker(IWidgetHTML pGuiInterface) : base(pGuiInterface)
		{
			_objGuiInterface.closeClicked += new ClickEventHandler(_objGuiInterface_closeClicked);
			_objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
		}

		/// <summary>
		/// Removing closeClicked and closed here means a closed view keeps no delegate that points
		/// back to this invoker.
		/// </summary>
		private void _objGuiInterface_closed(BelnoZo.Presentation.Interfaces.IForm sender)
		{
			_objGuiInterface.closeClicked -=new ClickEventHandler(_objGuiInterface_closeClicked);
			_objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
		}
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler closeClicked;

		#region IWidgetHTML Members

		/// <summary>
		/// If a switch is needed, the method re-queues itself and returns. closeClicked fires only
		/// on the call that runs without a switch.
		/// </summary>
		private void _objGuiInterface_closeClicked()
		{
			TypeSafeAsyncThreadSwitcher objCodeMarshaller = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_closeClicked));
				return;
			}
			
			if (this.closeClicked != null)
			{
				this.closeClicked();
			}
		}

		public void SetWidgetLink(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objCodeMarshaller = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(SetWidgetLink), pValue);
				return;
			}
			
			this._objGuiInterface.SetWidgetLink(pValue);
		}

		public void SetWidth(int pValue)
		{
			// The int version of the switcher carries the value unchanged. For example,
			// SetWidth(300) called off the target side is re-invoked with 300 and then passed to
			// the view. SetHeight works the same way.
			TypeSafeAsyncThreadSwitcher<int> objCodeMarshaller = new TypeSafeAsyncThreadSwitcher<int>(GuiSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher<int>.func(SetWidth), pValue);
				return;
			}
			
			this._objGuiInterface.SetWidth(pValue);
		}

		public void SetHeight(int pValue)
		{
			TypeSafeAsyncThreadSwitcher<int> objCodeMarshaller = new TypeSafeAsyncThreadSwitcher<int>(GuiSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher<int>.func(SetHeight), pValue);
				return;
			}
			
			this._objGuiInterface.SetHeight(pValue);
		}

		#endregion
	}
}
