/*
 * Controls a two-button close warning: Continue just closes the warning, while Exit asks the GUI
 * manager to exit and then closes this form. Its handlers are added in initialise and removed when
 * the form closes.
 */
using System.Net.Http;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation
{
    public class CloseWhileSyncWarningController :BaseController<ICloseWhileSyncWarning, CloseWhileSyncWarningFormInfo>
    {
        public CloseWhileSyncWarningController(ICloseWhileSyncWarning pGuiInterface)
            : base(pGuiInterface)
        {
        }
        public CloseWhileSyncWarningController(ICloseWhileSyncWarning pGuiInterface, CloseWhileSyncWarningFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {
        }

        protected override void initialise()
        {
            _GuiInterface.continueClicked += btnContinue_Clicked;
            _GuiInterface.exitClicked += btnExit_Clicked;
            _GuiInterface.closed += _GuiInterface_closed;
        }

        /// <summary>
        /// Removes the three handlers added in initialise, so a closed form no longer drives this
        /// controller.
        /// </summary>
        void _GuiInterface_closed(IForm sender)
        {
            _GuiInterface.continueClicked -= btnContinue_Clicked;
            _GuiInterface.exitClicked -= btnExit_Clicked;
            _GuiInterface.closed -= _GuiInterface_closed;
        }

        
        private void btnExit_Clicked()
        {
            // False is passed as the show-warning argument, so no further warning is requested.
            // The form is closed after the exit call returns.
            GUIManager.exit(false);
            _GuiInterface.Close();
        }

        private void btnContinue_Clicked()
        {
            _GuiInterface.Close();
        }
    }
}
