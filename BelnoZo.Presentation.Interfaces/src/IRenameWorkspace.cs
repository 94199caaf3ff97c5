/*
 * Rename dialog contract that shows the old and new label, raises labelChanged and renameClicked
 * with the label, and displays the validation status.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public delegate void RenameWorkspaceOkClicked(string pLabel);

    public interface IRenameWorkspace : IForm
    {
        event RenameWorkspaceOkClicked renameClicked;
        event ClickEventHandler cancelClicked;
        event LabelChangedEventHandler labelChanged;

        void SetOldFileserverLabel(string pValue);
        void SetFileserverLabel(string pValue);
        string GetFileserverLabel();
        void SetValidationStatus(GUIValidationStatus pValue);
    }
}
