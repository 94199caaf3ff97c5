/*
 * Shows modal macOS alerts on the GUI thread, switching threads first when called from elsewhere.
 * Both methods map the PopUpIcon to an NSAlert style: Information and any unmapped value become
 * informational, Warning becomes warning and Error becomes critical. They then add localized
 * buttons and run the alert modally.
 */
using BelnoZo.Presentation.Interfaces;
using AppKit;
using Threading;

namespace BelnoZo.Presentation.macOS
{
	public class UserPopUp : IUserPopUp
	{
		public bool ShowAcceptCancelPopUp(string header, string body, PopUpIcon icon)
		{
			var threadswitcher = new Threading.TypeSafeThreadSwitcher<bool, string, string, PopUpIcon>(ThreadSwitcherFactory.GuiSwitcher);
			// When called off the GUI thread, the method reruns itself through the switcher and
			// returns that call's result.
			if (threadswitcher.SwitchRequired)
			{
				return threadswitcher.run(ShowAcceptCancelPopUp, header, body, icon);
			}

            NSAlertStyle nsIcon = NSAlertStyle.Informational;

            switch (icon)
            {
                    
                case PopUpIcon.Information:
                    nsIcon = NSAlertStyle.Informational;
                    break;
                case PopUpIcon.Warning:
                    nsIcon = NSAlertStyle.Warning;
                    break;
                case PopUpIcon.Error:
                    nsIcon = NSAlertStyle.Critical;
                    break;
                default:
                    break;
            }

            var objPopup = new NSAlert
            {
                AlertStyle = nsIcon,
                InformativeText = body,
                MessageText = header
            };
			objPopup.AddButton(BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.btnOk);
			objPopup.AddButton(BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.btnCancel);
            // OK was added first, so only the first button returns true, and Cancel gives false.
            return objPopup.RunModal() == (int)NSAlertButtonReturn.First;
		}

		public void ShowOkPopUp(string header, string body, PopUpIcon icon)
		{
			var threadswitcher = new Threading.TypeSafeAsyncThreadSwitcher<string, string, PopUpIcon>(ThreadSwitcherFactory.GuiSwitcher);
			// Off the GUI thread, the call is handed to the switcher's runAsync and this method
			// returns, since an OK-only alert has no answer to report.
			if (threadswitcher.SwitchRequired)
			{
                threadswitcher.runAsync(ShowOkPopUp, header, body, icon);
                return;
			}

            NSAlertStyle nsIcon = NSAlertStyle.Informational;

           switch (icon)
            {
                    
                case PopUpIcon.Information:
                    nsIcon = NSAlertStyle.Informational;
                    break;
                case PopUpIcon.Warning:
                    nsIcon = NSAlertStyle.Warning;
                    break;
                case PopUpIcon.Error:
                    nsIcon = NSAlertStyle.Critical;
                    break;
                default:
                    break;
            }
            var objPopup = new NSAlert()
            {
                AlertStyle = nsIcon,
                InformativeText = header,
                MessageText = body
            };
			objPopup.AddButton(BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.btnOk);
			// With a single OK button there is nothing to decide, so RunModal's result is
			// discarded.
			objPopup.RunModal();
		}
    }
}
