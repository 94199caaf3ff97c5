/*
 * Upgrade prompt contract for one fileserver label, with upgrade, learn-more and cancel events.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IUpgradeWorkspace : IForm
    {
        event ClickEventHandler upgradeClicked;
        event ClickEventHandler learnMoreClicked;
        event ClickEventHandler cancelClicked;

        void SetFileserverLabel(string pValue);
    }
}
