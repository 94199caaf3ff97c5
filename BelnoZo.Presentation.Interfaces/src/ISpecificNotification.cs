/*
 * Like INotification, but title and text are plain strings and there are no format arguments.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface ISpecificNotification
    {
        event genericEventHandler<ISpecificNotification> finished;
        string Title { get; set; }
        string Text { get; set; }
        string Url { get; set; }
        bool Wait { get; set; }
        void onClick();
        void NotifyFinished();

    }
}
