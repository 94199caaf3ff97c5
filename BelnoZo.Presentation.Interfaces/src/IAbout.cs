/*
 * About view contract: raises export-logs and check-for-updates clicks, and takes the version text
 * and whether update checks are allowed.
 */
namespace BelnoZo.Presentation.Interfaces

{
    /// <summary>
    /// Interface for About form
    /// </summary>
    public interface IAbout : IForm
    {
        event ClickEventHandler exportLogsClicked;
        event ClickEventHandler checkForUpdatesClicked;

        void SetVersion(string pVersion);
        void SetAllowCheckForUpdates(bool pValue);
    }
}
