/*
 * Adapts an upgrade-workspace view for its callers by implementing IUpgradeWorkspace around a
 * wrapped instance. Its three button events, upgrade, learn more and cancel, each pass through a
 * MainSwitcher-based switcher and are then raised as this object's events of the same names. The
 * one setter, SetFileserverLabel, reaches the view through a GuiSwitcher-based switcher. Handlers
 * stay attached from construction until the view raises closed.
 */
using BelnoZo.Presentation.Interfaces;
using Utilities;
using Utilities.Threading;


namespace BelnoZo.Presentation.Invokers
{
    public class UpgradeWorkspaceInvoker : BaseFormInvoker<IUpgradeWorkspace>, IUpgradeWorkspace
    {
		public UpgradeWorkspaceInvoker(IUpgradeWorkspace pGuiInterface) : base(pGuiInterface)
		{
            _objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.learnMoreClicked += new ClickEventHandler(_objGuiInterface_learnMoreClicked);
            _objGuiInterface.upgradeClicked += new ClickEventHandler(_objGuiInterface_upgradeClicked);
			_objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
		}

        #region closed event
		/// <summary>
		/// Detaches the three click handlers and then itself. Because closed is removed too, a
		/// second closed event from the view would not reach this method.
		/// </summary>
		private void _objGuiInterface_closed(BelnoZo.Presentation.Interfaces.IForm sender)
		{

			_objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.learnMoreClicked -= new ClickEventHandler(_objGuiInterface_learnMoreClicked);
            _objGuiInterface.upgradeClicked -= new ClickEventHandler(_objGuiInterface_upgradeClicked);
			_objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
		}
        #endregion
        
		#region event definitions
        public event BelnoZo.Presentation.Interfaces.ClickEventHandler upgradeClicked;
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler learnMoreClicked;
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler cancelClicked;
		#endregion

		#region IUpgradeWorkspace Members
		/// <summary>
		/// When a switch is needed, this call only queues itself through runAsync and raises
		/// nothing. The queued call raises upgradeClicked once SwitchRequired is false.
		/// </summary>
		private void _objGuiInterface_upgradeClicked()
		{
			TypeSafeAsyncThreadSwitcher objCodeMarshaller = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_upgradeClicked));
				return;
			}
			
			if (this.upgradeClicked != null)
			{
				this.upgradeClicked();
			}
		}


        private void _objGuiInterface_learnMoreClicked()
		{
			TypeSafeAsyncThreadSwitcher objCodeMarshaller = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_learnMoreClicked));
				return;
			}
			
			// Without this null check, a click with no learnMoreClicked subscriber would throw a
			// NullReferenceException.
			if (this.learnMoreClicked != null)
			{
				this.learnMoreClicked();
			}
		}


        private void _objGuiInterface_cancelClicked()
		{
			TypeSafeAsyncThreadSwitcher objCodeMarshaller = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_cancelClicked));
				return;
			}
			
			if (this.cancelClicked != null)
			{
				this.cancelClicked();
			}
		}
		
		/// <summary>
		/// The label is passed along with the method, so the re-invoked call applies the same value
		/// to the view.
		/// </summary>
		public void SetFileserverLabel(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objCodeMarshaller = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(SetFileserverLabel), pValue);
				return;
			}
			
			this._objGuiInterface.SetFileserverLabel(pValue);
		}

        #endregion
	}
}
