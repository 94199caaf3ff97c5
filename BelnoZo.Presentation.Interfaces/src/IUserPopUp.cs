/*
 * Icon choices, plus a contract for pop-ups that either only inform or return the user's answer as
 * a bool.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public enum PopUpIcon
    {
        Info,
        Warning,
        Error,
        // Names the callers (015) use.
        Information,
    }

    public interface IUserPopUp
    {
        bool ShowAcceptCancelPopUp(string header, string body, PopUpIcon icon);

        void ShowOkPopUp(string header, string body, PopUpIcon icon);
    }
}
