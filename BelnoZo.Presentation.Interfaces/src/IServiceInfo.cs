/*
 * Info view: SetText fills its text and OkClicked is its one event.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IServiceInfo : IForm
    {
        event ClickEventHandler OkClicked;
        void SetText(string text);
    }
}
