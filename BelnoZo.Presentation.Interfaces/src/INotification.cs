/*
 * Notification contract: title and text are GUIMessageCode values with string format arguments,
 * and finished hands the notification itself back.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface INotification
    {
        event genericEventHandler<INotification> finished;
        GUIMessageCode Title { get; set; }
        GUIMessageCode Text { get; set; }
        string[] TextFormatArgs { get; set; }
        string Url { get; set; }
        bool Wait { get; set; }
        void onClick();
        void NotifyFinished();
    }
}
