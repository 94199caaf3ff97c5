/*
 * Password prompt view: account and workspace set as strings, password read back, OK and cancel
 * clicks.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IRequestPassword : IForm
    {
        event ClickEventHandler okClicked;
        event ClickEventHandler cancelClicked;
        void SetAccount(string pEmail);
        void SetWorkspace(string pEmail);
        string GetPassword();
    }
}
