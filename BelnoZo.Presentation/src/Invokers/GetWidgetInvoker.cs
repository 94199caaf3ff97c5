/*
 * Wraps an IGetWidget form so that widget settings can be read and written from any thread, and
 * relays its OK and Cancel clicks. Each getter asks a TypeSafeThreadSwitcher on GuiSwitcher
 * whether a switch is needed; if so it re-runs itself through run and returns that result. Each
 * setter does the same with TypeSafeAsyncThreadSwitcher.runAsync and returns without a value.
 * Button clicks from the form are moved onto MainSwitcher before okClicked or cancelClicked is
 * raised on this invoker. The handlers wired in the constructor are removed when the form closes.
 */
using System;

using BelnoZo.Presentation.Interfaces;
using Utilities.Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class GetWidgetInvoker : BaseFormInvoker<IGetWidget>, IGetWidget
    {
        /// <summary>
        /// The three subscriptions made here are torn down together in _objGuiInterface_closed, so
        /// any handler added here needs a matching removal there.
        /// </summary>
        public GetWidgetInvoker(IGetWidget pGuiInterface)
            : base(pGuiInterface)
        {
            _objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.okClicked += new ClickEventHandler(_objGuiInterface_okClicked);
            _objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

        /// <summary>
        /// Unsubscribing with fresh delegate objects succeeds because delegates compare equal by
        /// target and method. Once closed removes itself, no later closed event reaches this
        /// handler.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.okClicked -= new ClickEventHandler(_objGuiInterface_okClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        }

        public event ClickEventHandler okClicked;

        public event ClickEventHandler cancelClicked;

        /// <summary>
        /// If MainSwitcher says a switch is needed, the method re-enters itself through runAsync
        /// and returns. The re-run raises okClicked once no switch is required, or drops the click
        /// when nothing has subscribed.
        /// </summary>
        private void _objGuiInterface_okClicked()
        {
          if(new TypeSafeAsyncThreadSwitcher(MainSwitcher).SwitchRequired) {
						new TypeSafeAsyncThreadSwitcher(MainSwitcher).runAsync(_objGuiInterface_okClicked);
						return;
					}
					if(okClicked != null) {
						okClicked();
					}
				}

        /// <summary>
        /// Uses the same two-pass relay as the OK handler, but for cancelClicked.
        /// </summary>
        private void _objGuiInterface_cancelClicked()
        {
					if(new TypeSafeAsyncThreadSwitcher(MainSwitcher).SwitchRequired) {
						new TypeSafeAsyncThreadSwitcher(MainSwitcher).runAsync(_objGuiInterface_cancelClicked);
						return;
					}
					if(cancelClicked != null) {
						cancelClicked();
					}
				}

        #region IGetWidget Members

        /// <summary>
        /// The first pass only decides whether to switch. The value handed back comes from run,
        /// which re-invokes this same method.
        /// </summary>
        public String GetWebsite()
        {
          if(new TypeSafeThreadSwitcher<String>(GuiSwitcher).SwitchRequired) {
						return new TypeSafeThreadSwitcher<String>(GuiSwitcher).run(GetWebsite);
					}
					return _objGuiInterface.GetWebsite();
				}

		public String GetTitle()
		{
            if(new TypeSafeThreadSwitcher<String>(GuiSwitcher).SwitchRequired) {
                return new TypeSafeThreadSwitcher<String>(GuiSwitcher).run(GetTitle);
            }
            return _objGuiInterface.GetTitle();
        }

        public Boolean GetShowDate()
        {
           if(new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).SwitchRequired) {
            return new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).run(GetShowDate);
          }
          return _objGuiInterface.GetShowDate();
        }

		/// <summary>
		/// pValue is never read. The method group GetShowSize passed to run binds to the
		/// parameterless overload, and the direct path also calls the parameterless GetShowSize, so
		/// this returns the same value as GetShowSize().
		/// </summary>
		public bool GetShowSize(bool pValue)
		{
			if(new TypeSafeThreadSwitcher<bool>(GuiSwitcher).SwitchRequired) {
				return new TypeSafeThreadSwitcher<bool>(GuiSwitcher).run(GetShowSize);
			}
			return _objGuiInterface.GetShowSize();
		}

		public Boolean GetShowSize()
		{
			if(new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).SwitchRequired) {
				return new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).run(GetShowSize);
			}
			return _objGuiInterface.GetShowSize();
		}

        public Int32 GetHeight()
        {
           if(new TypeSafeThreadSwitcher<Int32>(GuiSwitcher).SwitchRequired) {
            return new TypeSafeThreadSwitcher<Int32>(GuiSwitcher).run(GetHeight);
          }
          return _objGuiInterface.GetHeight();
        }

		public Int32 GetWidth()
		{
			if(new TypeSafeThreadSwitcher<Int32>(GuiSwitcher).SwitchRequired) {
				return new TypeSafeThreadSwitcher<Int32>(GuiSwitcher).run(GetWidth);
			}
			return _objGuiInterface.GetWidth();
		}

        public GUIWidgetView GetView()
        {
            if(new TypeSafeThreadSwitcher<GUIWidgetView>(GuiSwitcher).SwitchRequired) {
                return new TypeSafeThreadSwitcher<GUIWidgetView>(GuiSwitcher).run(GetView);
            }
            return _objGuiInterface.GetView();
        }

		public Boolean GetAllowUpload()
		{
			if(new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).SwitchRequired) {
				return new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).run(GetAllowUpload);
			}
			return _objGuiInterface.GetAllowUpload();
		}

        /// <summary>
        /// Setters pass both the method and the value to runAsync and then return, so the wrapped
        /// form sees the value only on the re-run.
        /// </summary>
        public void SetView(GUIWidgetView pValue)
        {
			if(new TypeSafeAsyncThreadSwitcher<GUIWidgetView>(GuiSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher<GUIWidgetView>(GuiSwitcher).runAsync(SetView, pValue);
				return;
			}
			_objGuiInterface.SetView(pValue);
        }

        public void SetWidth(int pValue)
        {
			if(new TypeSafeAsyncThreadSwitcher<Int32>(GuiSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher<Int32>(GuiSwitcher).runAsync(SetWidth, pValue);
				return;
			}
			_objGuiInterface.SetWidth(pValue);
        }

		public void SetHeight(int pValue)
		{
			if(new TypeSafeAsyncThreadSwitcher<Int32>(GuiSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher<Int32>(GuiSwitcher).runAsync(SetHeight, pValue);
				return;
			}
			_objGuiInterface.SetHeight(pValue);
		}

		public void SetShowDate(bool pValue)
		{
			if(new TypeSafeAsyncThreadSwitcher<Boolean>(GuiSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher<Boolean>(GuiSwitcher).runAsync(SetShowDate, pValue);
				return;
			}
			_objGuiInterface.SetShowDate(pValue);
		}

		public void SetAllowUpload(bool pValue)
		{
			if(new TypeSafeAsyncThreadSwitcher<Boolean>(GuiSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher<Boolean>(GuiSwitcher).runAsync(SetAllowUpload, pValue);
				return;
			}
			_objGuiInterface.SetAllowUpload(pValue);
		}

		/// <summary>
		/// Like the other setters, this one reports no result back. A caller that needs to read the
		/// show-size flag afterwards has to call GetShowSize.
		/// </summary>
		public void SetShowSize(bool pValue)
		{
			if(new TypeSafeAsyncThreadSwitcher<Boolean>(GuiSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher<Boolean>(GuiSwitcher).runAsync(SetShowSize, pValue);
				return;
			}
			_objGuiInterface.SetShowSize(pValue);
        }

        #endregion
    }
}
