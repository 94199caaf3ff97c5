/*
 * Subscriber list contract with rows of name, email and status, which can be cleared and has a
 * close event.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IWorkspaceSubscribers : IForm
    {
        event ClickEventHandler closeClicked;
        void AddSubscribers(string pName, string pEmail, GUISubscriberStatus pStatus);
        void ClearSubscribers();
    }
}
