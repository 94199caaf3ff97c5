/*
 * Shared base for notifications: subclasses supply title, text, wait flag, URL and click
 * behaviour, while the base holds the text format arguments and raises the finished event.
 */
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Notifications
{
    public abstract class BaseNotification : INotification
    {
        public abstract GUIMessageCode Title { get; set; }
        public abstract GUIMessageCode Text { get; set; }
        public string[] TextFormatArgs { get; set; }
        public abstract bool Wait { get; set; }
        public abstract string Url { get; set; }

        public event genericEventHandler<INotification> finished;
        public virtual void NotifyFinished()
        {
            // The null-conditional call means raising the event with no subscribers does nothing.
            finished?.Invoke(this);
        }

        public abstract void onClick();

      
    }
}
