/*
 * Controls the dashboard-close warning. OK closes the form, and when the user ticked the option
 * passed as pDoNotShowAgain, it first turns off the WarningOnDashboardClose setting.
 */
using System.Net.Http;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation
{
    public class CloseWarningController : BaseController<ICloseWarning, CloseWarningFormInfo>
    {
        public CloseWarningController(ICloseWarning pGuiInterface)
            : base(pGuiInterface)
        {
        }
        public CloseWarningController(ICloseWarning pGuiInterface, CloseWarningFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {
        }

        /// <summary>
        /// Handlers added here are removed again in the closed handler, separately from the base
        /// controller's own close and escape handling.
        /// </summary>
        protected override void initialise()
        {
            _GuiInterface.okClicked += _GuiInterface_okClicked;
            _GuiInterface.closed += _GuiInterface_closed;
        }

        void _GuiInterface_closed(IForm sender)
        {
            _GuiInterface.okClicked -= _GuiInterface_okClicked;
            _GuiInterface.closed -= _GuiInterface_closed;
        }

        void _GuiInterface_okClicked(bool pDoNotShowAgain)
        {
            // The setting only changes when the flag is true. An unticked box leaves any earlier
            // choice as it is.
            if (pDoNotShowAgain == true)
            {
                Business.Settings.WarningOnDashboardClose = false;
            }
            _GuiInterface.Close();
        }
    }
}
