/*
 * Wraps an IImportContacts form so that the contact sources and account details chosen on it can
 * be read from any thread, and relays the form's Import and Cancel clicks. Each getter checks
 * GuiSwitcher through a TypeSafeThreadSwitcher; when a switch is needed it re-runs itself through
 * run and returns that result, and otherwise it reads the wrapped form directly. Clicks are moved
 * onto MainSwitcher with runAsync before importClicked or cancelClicked is raised here. The
 * constructor's subscriptions are dropped when the form raises closed.
 */
using System;

using BelnoZo.Presentation.Interfaces;
using Utilities.Threading;

namespace BelnoZo.Presentation.Invokers
{
    public class ImportContactsInvoker : BaseFormInvoker<IImportContacts>, IImportContacts
    {
        /// <summary>
        /// Each handler added here is mirrored by a removal in _objGuiInterface_closed, so the two
        /// lists must be kept in step.
        /// </summary>
        public ImportContactsInvoker(IImportContacts pGuiInterface)
            : base(pGuiInterface)
        {
            _objGuiInterface.importClicked += new ClickEventHandler(_objGuiInterface_importClicked);
            _objGuiInterface.cancelClicked += new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.closed += new ClosedEventHandler(_objGuiInterface_closed);
        }

        /// <summary>
        /// Removes both click relays and this handler itself, so after closing, the form no longer
        /// raises events through this invoker.
        /// </summary>
        private void _objGuiInterface_closed(IForm sender)
        {
            _objGuiInterface.importClicked -= new ClickEventHandler(_objGuiInterface_importClicked);
            _objGuiInterface.cancelClicked -= new ClickEventHandler(_objGuiInterface_cancelClicked);
            _objGuiInterface.closed -= new ClosedEventHandler(_objGuiInterface_closed);
        }

        public event ClickEventHandler importClicked;

        public event ClickEventHandler cancelClicked;

        /// <summary>
        /// Works in two passes. The first call, on the form's thread, hands itself to runAsync and
        /// returns. The re-run raises cancelClicked, or drops the click if nobody has subscribed.
        /// </summary>
        private void _objGuiInterface_cancelClicked()
        {
			if(new TypeSafeAsyncThreadSwitcher(MainSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher(MainSwitcher).runAsync(_objGuiInterface_cancelClicked);
				return;
			}
            if (cancelClicked != null)
            {
                cancelClicked();
            }
        }

        /// <summary>
        /// Uses the same relay as cancel. Subscribers to importClicked are reached only on the pass
        /// where MainSwitcher needs no switch.
        /// </summary>
        private void _objGuiInterface_importClicked()
        {
			if(new TypeSafeAsyncThreadSwitcher(MainSwitcher).SwitchRequired) {
				new TypeSafeAsyncThreadSwitcher(MainSwitcher).runAsync(_objGuiInterface_importClicked);
				return;
			}
            if (importClicked != null)
            {
                importClicked();
            }
        }

        #region IImportContacts Members

        /// <summary>
        /// Each Import flag is read on the GUI side, so a caller can query the flags from a worker
        /// thread and still get the form's current value.
        /// </summary>
        public Boolean ImportOutlook()
        {
            if(new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).SwitchRequired) {
                return new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).run(ImportOutlook);
            }
            return _objGuiInterface.ImportOutlook();
        }

        public Boolean ImportOutlookExpress()
        {
            if(new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).SwitchRequired) {
                return new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).run(ImportOutlookExpress);
            }
            return _objGuiInterface.ImportOutlookExpress();
        }

        public Boolean ImportGmail()
        {
            if(new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).SwitchRequired) {
                return new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).run(ImportGmail);
            }
            return _objGuiInterface.ImportGmail();
        }

        public Boolean ImportCSV()
        {
            if(new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).SwitchRequired) {
                return new TypeSafeThreadSwitcher<Boolean>(GuiSwitcher).run(ImportCSV);
            }
            return _objGuiInterface.ImportCSV();
        }

        public string GetGmailUserName()
        {
            if(new TypeSafeThreadSwitcher<string>(GuiSwitcher).SwitchRequired) {
                return new TypeSafeThreadSwitcher<string>(GuiSwitcher).run(GetGmailUserName);
            }
            return _objGuiInterface.GetGmailUserName();
        }

		/// <summary>
		/// Returns the text exactly as the form supplies it. Nothing in this method stores or
		/// changes it.
		/// </summary>
		public string GetGmailPassword()
		{
			if(new TypeSafeThreadSwitcher<string>(GuiSwitcher).SwitchRequired) {
				return new TypeSafeThreadSwitcher<string>(GuiSwitcher).run(GetGmailPassword);
			}
			return _objGuiInterface.GetGmailPassword();
		}

        public string GetCSVPath()
        {
            if(new TypeSafeThreadSwitcher<string>(GuiSwitcher).SwitchRequired) {
                return new TypeSafeThreadSwitcher<string>(GuiSwitcher).run(GetCSVPath);
            }
            return _objGuiInterface.GetCSVPath();
        }

		#endregion
    }
}
