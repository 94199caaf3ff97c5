/*
 * Contract for an update notice form with download, continue and what's-new events, taking a
 * nullable remaining-days count.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IUpdateAvailable : IForm
    {
        event ClickEventHandler downloadClicked;
        event ClickEventHandler continueClicked;
        event ClickEventHandler whatsNewClicked;
        void setDaysRemaining(int? pValue);
    }
}
