/*
 * Stands in for a rename-workspace view by implementing IRenameWorkspace over a wrapped instance
 * of it. Three view events are handled: renameClicked carries the new label, labelChanged carries
 * the edited text, and cancelClicked has no data. Each goes through a MainSwitcher-based switcher
 * and is then re-raised from this object with the same argument. Setting the current and old
 * labels and the validation status, and reading the label back, pass through a GuiSwitcher-based
 * switcher before reaching the view. The closed event undoes the constructor's four subscriptions.
 */
using BelnoZo.Presentation.Interfaces;
using Utilities;
using Utilities.Threading;


namespace BelnoZo.Presentation.Invokers
{
    public class RenameWorkspaceInvoker : BaseFormInvoker<IRenameWorkspace>, IRenameWorkspace
    {
		public RenameWorkspaceInvoker(IRenameWorkspace pGuiInterface) : base(pGuiInterface)
		{
			// renameClicked uses the RenameWorkspaceOkClicked delegate and labelChanged uses
			// LabelChangedEventHandler, so their handlers take a string. cancelClicked uses the
			// plain ClickEventHandler.
			_objGuiInterface.renameClicked += new RenameWorkspaceOkClicked(_objGuiInterface_renameClicked);
			_objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
			_objGuiInterface.labelChanged += new LabelChangedEventHandler(_objGuiInterface_labelChanged);
			_objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
		}

        #region closed event
        /// <summary>
        /// Each removal names the same delegate type and method used in the constructor, which
        /// delegate equality needs for the handler to be found and removed.
        /// </summary>
        private void _objGuiInterface_closed(BelnoZo.Presentation.Interfaces.IForm sender)
		{
			_objGuiInterface.renameClicked -= new RenameWorkspaceOkClicked(_objGuiInterface_renameClicked);
			_objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
			_objGuiInterface.labelChanged -= new LabelChangedEventHandler(_objGuiInterface_labelChanged);
			_objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
		}
        #endregion
        
		#region event definitions
        public event BelnoZo.Presentation.Interfaces.RenameWorkspaceOkClicked renameClicked;
		public event BelnoZo.Presentation.Interfaces.LabelChangedEventHandler labelChanged;
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler cancelClicked;
		#endregion

		#region IRenameWorkspace Members

		/// <summary>
		/// pLabel is given to runAsync together with the method, so the label typed in the view
		/// reaches renameClicked unchanged after the switch. For example, a rename to "Projects"
		/// re-invokes this method with "Projects".
		/// </summary>
		private void _objGuiInterface_renameClicked(string pLabel)
		{
            TypeSafeAsyncThreadSwitcher<string> objCodeMarshaller = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(_objGuiInterface_renameClicked), pLabel);
				return;
			}
			
			if (this.renameClicked != null)
			{
				this.renameClicked(pLabel);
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
        /// This follows the same pattern as the rename handler. Each text change in the view leads
        /// to one call of labelChanged with that text, once SwitchRequired is false.
        /// </summary>
        private void _objGuiInterface_labelChanged(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objCodeMarshaller = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(_objGuiInterface_labelChanged), pValue);
				return;
			}
			
			if (this.labelChanged != null)
			{
				this.labelChanged(pValue);
			}
		}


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


        public void SetOldFileserverLabel(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objCodeMarshaller = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(SetOldFileserverLabel), pValue);
				return;
			}
			
			this._objGuiInterface.SetOldFileserverLabel(pValue);
		}


        /// <summary>
        /// The GUIValidationStatus value is carried through runAsync in the same way as the string
        /// setters, so the generic switcher is typed on the enum-like status and not on a string.
        /// </summary>
        public void SetValidationStatus(GUIValidationStatus pValue)
		{
			TypeSafeAsyncThreadSwitcher<GUIValidationStatus> objCodeMarshaller = new TypeSafeAsyncThreadSwitcher<GUIValidationStatus>(GuiSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher<GUIValidationStatus>.func(SetValidationStatus), pValue);
				return;
			}
			
			this._objGuiInterface.SetValidationStatus(pValue);
		}

        /// <summary>
        /// This is the only read in this invoker. It uses the blocking run so that the label
        /// currently held by the view is returned to the caller.
        /// </summary>
        public string GetFileserverLabel()
        {
            TypeSafeThreadSwitcher<string> objCodeMarshaller = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
            if (objCodeMarshaller.SwitchRequired)
            {
                return objCodeMarshaller.run(new TypeSafeThreadSwitcher<string>.func(GetFileserverLabel));
            }

            return this._objGuiInterface.GetFileserverLabel();
        }
		#endregion
	}
}
