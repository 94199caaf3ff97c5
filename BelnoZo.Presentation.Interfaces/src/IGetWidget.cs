/*
 * Contract for a widget setup dialog, with paired setters and getters for the view, width, height
 * and the show-date, show-size and allow-upload flags, plus read-only website and title.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IGetWidget : IForm
    {
        event ClickEventHandler okClicked;
        event ClickEventHandler cancelClicked;

        string GetWebsite();
        string GetTitle();
        void SetView(GUIWidgetView pValue);
        GUIWidgetView GetView();
        void SetWidth(int pValue);
        int GetWidth();
        void SetHeight(int pValue);
        int GetHeight();
        void SetShowDate(bool pValue);
        bool GetShowDate();
        void SetShowSize(bool pValue);
        bool GetShowSize();
        void SetAllowUpload(bool pValue);
        bool GetAllowUpload();
    }
}
