/*
 * Suspend-workspace view: label and account set as strings, suspend or cancel clicked.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface ISuspendWorkspace : IForm
    {
        event ClickEventHandler suspendWorkspaceClicked;
        event ClickEventHandler cancelClicked;
        void SetWorkspaceLabel(string pLabel);
        void SetAccount(string pAccount);
    }
}
