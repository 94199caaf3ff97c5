/*
 * Shows an HTML widget dialog whose width, height and link come from its form info, and closes it
 * when the close button is clicked. The closed handler removes each handler hooked in initialise.
 */
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation
{
    public class WidgetHTMLController : BaseController<IWidgetHTML, WidgetHTMLFormInfo>
    {
        public WidgetHTMLController(IWidgetHTML pGuiInterface) : base(pGuiInterface)
        {
        }
        public WidgetHTMLController(IWidgetHTML pGuiInterface, WidgetHTMLFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {
        }

        protected override void initialise()
        {
            _GuiInterface.load += new LoadEventHandler(GuiInterface_load);
            _GuiInterface.closeClicked += new ClickEventHandler(btnClose_Click);
            _GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
        }

        private void _GuiInterface_closed(IForm sender)
        {
            _GuiInterface.load -= new LoadEventHandler(GuiInterface_load);
            _GuiInterface.closeClicked -= new ClickEventHandler(btnClose_Click);
            _GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);
        }

        private void GuiInterface_load()
        {
            // With no form info the size and link are not set here, and the form is still
            // activated.
            if(_FormInfo != null)
            {
                _GuiInterface.SetWidth(_FormInfo.Width);
                _GuiInterface.SetHeight(_FormInfo.Height);
                _GuiInterface.SetWidgetLink(_FormInfo.WidgetLink);
            }
            _GuiInterface.activate();
        }

        private void btnClose_Click()
        {
            _GuiInterface.Close();
        }
    }
}
