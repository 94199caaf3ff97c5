/*
 * Wraps an IFinishAddAccountWizard form so that other threads can drive it. Each setter and getter
 * asks GuiSwitcher whether a thread switch is needed, and if so re-issues the same call through it
 * before touching the wrapped form. Setters go through TypeSafeAsyncThreadSwitcher.runAsync and
 * return with no value, while getters go through TypeSafeThreadSwitcher.run and pass back its
 * result. The form's close click travels the other way: it is switched onto MainSwitcher before
 * this invoker raises its own closeClicked. The constructor's subscriptions are removed when the
 * form raises closed.
 */
using System;

using BelnoZo.Presentation.Interfaces;
using Utilities.Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class FinishAddAccountWizardInvoker : BaseFormInvoker<IFinishAddAccountWizard>, IFinishAddAccountWizard
    {
        /// <summary>
        /// The base constructor stores the form in _objGuiInterface. Both handlers attached here
        /// stay in place until the form's closed event fires.
        /// </summary>
        public FinishAddAccountWizardInvoker(IFinishAddAccountWizard pGuiInterface)
            : base(pGuiInterface)
        {
            _objGuiInterface.closeClicked += new ClickEventHandler(_objGuiInterface_closeClicked);
            _objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

        /// <summary>
        /// Detaches every handler added in the constructor, this one included, so a closed form no
        /// longer calls into the invoker. Removing with new delegate instances works because
        /// delegates compare equal by target and method.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.closeClicked -= new ClickEventHandler(_objGuiInterface_closeClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        }

        public event ClickEventHandler closeClicked;

        /// <summary>
        /// The first pass runs on whatever thread the form raised closeClicked on. When
        /// MainSwitcher reports that a switch is needed, the method re-queues itself through
        /// runAsync and returns, and the re-run then raises the event. With no subscribers the
        /// click is dropped.
        /// </summary>
        public void _objGuiInterface_closeClicked()
        {
			if(new TypeSafeAsyncThreadSwitcher(MainSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher(MainSwitcher).runAsync(_objGuiInterface_closeClicked);
				return;
			}
            if (closeClicked != null)
            {
                closeClicked();
            }
        }
		#region IFinishAddAccountWizard Members

		public void SetMessage(string pMessage)
		{
			// When a switch is needed the message is handed to runAsync together with the method
			// itself, so the wrapped form only receives it on the re-run.
			if(new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher).runAsync(SetMessage, pMessage);
				return;
			}
            _objGuiInterface.SetMessage(pMessage);
        }

        public void SetShowGettingStarted(bool pShowGettingStarted) {
			if(new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher).runAsync(SetShowGettingStarted, pShowGettingStarted);
				return;
			}
			_objGuiInterface.SetShowGettingStarted(pShowGettingStarted);
		}

		public void SetShowMarketingQuestions(bool pValue) {
			if(new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher).runAsync(SetShowMarketingQuestions, pValue);
				return;
			}
			_objGuiInterface.SetShowMarketingQuestions(pValue);
		}

		public void SetShowGettingStartedEnabled(bool pValue) {
			if(new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher).runAsync(SetShowGettingStartedEnabled, pValue);
				return;
			}
			_objGuiInterface.SetShowGettingStartedEnabled(pValue);
		}

		/// <summary>
		/// Getters return whatever run returns, so a caller on another thread gets the value the
		/// re-invoked call read from the form.
		/// </summary>
		public GUIBusinessSize getBusinessSize()
		{
			if(new TypeSafeThreadSwitcher<GUIBusinessSize>(GuiSwitcher).SwitchRequired) {
				return new TypeSafeThreadSwitcher<GUIBusinessSize>(GuiSwitcher).run(getBusinessSize);
			}
			return _objGuiInterface.getBusinessSize();
		}

		public GUIBusinessUser getUserType()
		{
			if(new TypeSafeThreadSwitcher<GUIBusinessUser>(GuiSwitcher).SwitchRequired) {
				return new TypeSafeThreadSwitcher<GUIBusinessUser>(GuiSwitcher).run(getUserType);
			}
			return _objGuiInterface.getUserType();
		}

		public GUIWorkLocation getWorkLocation()
		{
			if(new TypeSafeThreadSwitcher<GUIWorkLocation>(GuiSwitcher).SwitchRequired) {
				return new TypeSafeThreadSwitcher<GUIWorkLocation>(GuiSwitcher).run(getWorkLocation);
			}
			return _objGuiInterface.getWorkLocation();
		}

		public Boolean GetShowGettingStarted()
		{
			if(new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).SwitchRequired) {
				return new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).run(GetShowGettingStarted);
			}
			return _objGuiInterface.GetShowGettingStarted();
		}

		public String getIndustry()
		{
			if(new TypeSafeThreadSwitcher<String>(GuiSwitcher).SwitchRequired) {
				return new TypeSafeThreadSwitcher<String>(GuiSwitcher).run(getIndustry);
			}
			return _objGuiInterface.getIndustry();
		}

		public void SetAccountStatus(GUIAccountStatus pAccountStatus)
		{
			if(new TypeSafeAsyncThreadSwitcher<GUIAccountStatus>(GuiSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher<GUIAccountStatus>(GuiSwitcher).runAsync(SetAccountStatus, pAccountStatus);
				return;
			}
			_objGuiInterface.SetAccountStatus(pAccountStatus);
		}

		#endregion
	}
}
