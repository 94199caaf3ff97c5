/*
 * Wraps a view that implements IReinvitePendingGuests and exposes the same interface, so callers
 * use this invoker where they would use the view. Clicks from the view go through a switcher built
 * on MainSwitcher and are then re-raised as this object's own reinviteClicked and cancelClicked
 * events. Calls that set or read the message and e-mail addresses go through a switcher built on
 * GuiSwitcher before they reach the view. The constructor subscribes to the view's events, and the
 * view's closed event removes every subscription again.
 */
using System.Collections.Generic;
using BelnoZo.Presentation.Interfaces;
using Utilities;
using Utilities.Threading;


namespace BelnoZo.Presentation.Invokers
{
    public class ReinvitePendingGuestsInvoker : BaseFormInvoker<IReinvitePendingGuests>, IReinvitePendingGuests
    {
		/// <summary>
		/// The base constructor receives the view, and the code below reaches it through
		/// _objGuiInterface, so these subscriptions run after the base has set it up.
		/// </summary>
		public ReinvitePendingGuestsInvoker(IReinvitePendingGuests pGuiInterface) : base(pGuiInterface)
		{
			_objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.reinviteClicked += new ClickEventHandler(_objGuiInterface_reinviteClicked);
			_objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
		}

        #region closed event
		/// <summary>
		/// Each removal uses a new delegate instance. It still matches the one added in the
		/// constructor because C# delegate equality compares the target and the method. After this
		/// runs, the view's events no longer hold a reference to this invoker or call into it, and
		/// that includes this closed handler.
		/// </summary>
		private void _objGuiInterface_closed(BelnoZo.Presentation.Interfaces.IForm sender)
		{

			_objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.reinviteClicked -= new ClickEventHandler(_objGuiInterface_reinviteClicked);
			_objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
		}
        #endregion
        
		#region event definitions
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler reinviteClicked;
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler cancelClicked;
		#endregion
		#region IReinvitePendingGuests Members
		/// <summary>
		/// If SwitchRequired is true, the method hands itself to runAsync and returns at once. When
		/// the switcher calls it back, the event is raised only if SwitchRequired is then false.
		/// </summary>
		private void _objGuiInterface_reinviteClicked()
		{
			TypeSafeAsyncThreadSwitcher objCodeMarshaller = new TypeSafeAsyncThreadSwitcher(MainSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher.func(_objGuiInterface_reinviteClicked));
				return;
			}
			
			// A field-like event with no subscribers is null, and invoking it would throw a
			// NullReferenceException, so the event is raised only when something is attached.
			if (this.reinviteClicked != null)
			{
				this.reinviteClicked();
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


		public void SetMessage(string pValue)
		{
			TypeSafeAsyncThreadSwitcher<string> objCodeMarshaller = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(SetMessage), pValue);
				return;
			}
			
			this._objGuiInterface.SetMessage(pValue);
		}


        public string GetMessage()
		{
			// This uses the blocking TypeSafeThreadSwitcher and not the async one, because run
			// hands back what the re-invoked GetMessage returns, so the caller still receives the
			// view's text.
			TypeSafeThreadSwitcher<string> objCodeMarshaller = new TypeSafeThreadSwitcher<string>(GuiSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				return objCodeMarshaller.run(new TypeSafeThreadSwitcher<string>.func(GetMessage));
			}
			
			return this._objGuiInterface.GetMessage();
		}


        public void SetEmailAddresses(List<string> pValue)
		{
			TypeSafeAsyncThreadSwitcher<List<string>> objCodeMarshaller = new TypeSafeAsyncThreadSwitcher<List<string>>(GuiSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher<List<string>>.func(SetEmailAddresses), pValue);
				return;
			}
			
			this._objGuiInterface.SetEmailAddresses(pValue);
		}


		public List<string> GetSelectedEmailAddresses()
		{
			TypeSafeThreadSwitcher<List<string>> objCodeMarshaller = new TypeSafeThreadSwitcher<List<string>>(GuiSwitcher);
			if (objCodeMarshaller.SwitchRequired)
			{
				return objCodeMarshaller.run(new TypeSafeThreadSwitcher<List<string>>.func(GetSelectedEmailAddresses));
			}
			
			return this._objGuiInterface.GetSelectedEmailAddresses();
		}

        public void SetDefaultMessage(string pWorkspaceLabel, string pName)
        {
            // Both strings are passed to runAsync in the same order, so the re-invoked
            // SetDefaultMessage receives pWorkspaceLabel first and pName second.
            TypeSafeAsyncThreadSwitcher<string, string> objCodeMarshaller = new TypeSafeAsyncThreadSwitcher<string, string>(GuiSwitcher);
            if (objCodeMarshaller.SwitchRequired)
            {
                objCodeMarshaller.runAsync(new TypeSafeAsyncThreadSwitcher<string, string>.func(SetDefaultMessage), pWorkspaceLabel, pName);
                return;
            }

            this._objGuiInterface.SetDefaultMessage(pWorkspaceLabel, pName);
        }

        #endregion
	}
}
