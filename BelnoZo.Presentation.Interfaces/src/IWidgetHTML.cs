/*
 * Dialog contract that shows a widget link with its width and height and has a close event.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IWidgetHTML : IForm
    {
        event ClickEventHandler closeClicked;

        void SetWidgetLink(string pValue);
        void SetWidth(int pValue);
        void SetHeight(int pValue);
    }
}
