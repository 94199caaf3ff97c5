/*
 * Activity view contract: text is appended or cleared, a workspace label is set, and clear, pause
 * and resume clicks are raised.
 */
namespace BelnoZo.Presentation.Interfaces

{
    /// <summary>
    /// Interface for Activity form
    /// </summary>
    public interface IActivity : IForm
    {
        event ClickEventHandler clearClicked;
        event ClickEventHandler pauseClicked;
        event ClickEventHandler resumeClicked;

        void AddText( string pText );
        void ClearText();
        void setWorkspaceLabel(string pValue);
    }
}
