/*
 * Wraps an ITheftGuardSettings form for use across threads. The form's OK and cancel clicks are
 * re-raised as this class's events after switching to MainSwitcher. Reads and writes of the
 * description and of the theft guard ID are forwarded to the form after switching to GuiSwitcher.
 * The closed handler detaches the three handlers the constructor attached.
 */
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using Threading;

namespace BelnoZo.Presentation.Invokers
{
	public class TheftGuardSettingsInvoker : BaseFormInvoker<ITheftGuardSettings>, ITheftGuardSettings
	{
		// The constructor of an invoker class
		public TheftGuardSettingsInvoker(ITheftGuardSettings pGuiInterface) : base(pGuiInterface)
		{
			// Each subscription here has a matching removal in _objGuiInterface_closed, and the
			// two lists have to be kept in step.
			_objGuiInterface.cancelClicked += _objGuiInterface_cancelClicked;
			_objGuiInterface.okClicked	+= _objGuiInterface_okClicked;
			_objGuiInterface.closed       += _objGuiInterface_closed;
		}

		private void _objGuiInterface_closed(IForm sender)
		{
			_objGuiInterface.cancelClicked 	-= _objGuiInterface_cancelClicked;
			_objGuiInterface.okClicked 		-= _objGuiInterface_okClicked;
			_objGuiInterface.closed       	-= _objGuiInterface_closed;
		}

		/// <summary>
		/// okClicked hands listeners the string the form supplied with its OK click.
		/// </summary>
		public event genericEventHandler<string> okClicked;
		public event ClickEventHandler cancelClicked;
		public event ClickEventHandler moreInfoClicked;

		/// <summary>
		/// When a switch is needed, pValue goes to runAsync with the re-entered call, so the
		/// listener still gets the form's string.
		/// </summary>
		private void _objGuiInterface_okClicked(string pValue)
		{
            TypeSafeAsyncThreadSwitcher<string> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<string>(MainSwitcher);
            if (objAsyncSwitcher.SwitchRequired)
			{
				objAsyncSwitcher.runAsync(_objGuiInterface_okClicked, pValue);
				return;
			}
			if (okClicked != null)
			{
				okClicked(pValue);
			}
		}
		/// <summary>
		/// Uses the same switch-then-raise pattern as the other handlers, raising moreInfoClicked
		/// only from a call that needs no switch.
		/// </summary>
		private void _objGuiInterface_moreInfoClicked()
		{
            TypeSafeAsyncThreadSwitcher objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objAsyncSwitcher.SwitchRequired)
			{
				objAsyncSwitcher.runAsync(_objGuiInterface_moreInfoClicked);
				return;
			}
			if (moreInfoClicked != null)
			{
				moreInfoClicked();
			}
		}
		private void _objGuiInterface_cancelClicked()
		{
            TypeSafeAsyncThreadSwitcher objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
            if (objAsyncSwitcher.SwitchRequired)
			{
				objAsyncSwitcher.runAsync(_objGuiInterface_cancelClicked);
				return;
			}
			if (cancelClicked != null)
			{
				cancelClicked();
			}
		}

		/// <summary>
		/// The description has to be returned, so this uses run, which yields a value.
		/// SetDescription below only needs runAsync and returns nothing.
		/// </summary>
		public string GetDescription()
		{
            TypeSafeThreadSwitcher<string> objThreadSwitcher = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
			if (objThreadSwitcher.SwitchRequired)
			{
				return objThreadSwitcher.run(GetDescription);
			}
			return _objGuiInterface.GetDescription();
		}

		public void SetDescription(string pValue)
		{
            TypeSafeAsyncThreadSwitcher<string> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (objAsyncSwitcher.SwitchRequired)
			{
				objAsyncSwitcher.runAsync(SetDescription, pValue);
				return;
			}
			_objGuiInterface.SetDescription(pValue);
		}

        #region TheftGuardSettings
        /// <summary>
        /// Writes the ID to the form through GuiSwitcher; no method here reads it back.
        /// </summary>
        public void SetTheftGuardID(string pValue)
        {
            TypeSafeAsyncThreadSwitcher<string> objAsyncSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (objAsyncSwitcher.SwitchRequired)
            {
                objAsyncSwitcher.runAsync(SetTheftGuardID, pValue);
                return;
            }
            _objGuiInterface.SetTheftGuardID(pValue);
        }
        #endregion
    }
}
