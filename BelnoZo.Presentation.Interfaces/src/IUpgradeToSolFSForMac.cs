/*
 * Contract for an upgrade form showing a workspace label and integer progress, with cancel and
 * continue events.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IUpgradeToSolFSForMac : IForm
    {
        event ClickEventHandler cancelClicked;
        event ClickEventHandler continueClicked;

        void SetProgress(int pValue);
        void SetWorkspaceLabel(string pValue);
    }
}
