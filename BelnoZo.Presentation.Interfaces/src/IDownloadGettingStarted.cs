/*
 * Dialog contract for the getting-started download, with view, cancel and link events and separate
 * online and offline texts.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IDownloadGettingStarted : IForm
    {
        event ClickEventHandler viewClicked;
        event ClickEventHandler cancelClicked;
        event ClickEventHandler linkGettingStartedClicked;

        void setOnlineText();
        void setOfflineText();
    }
}
