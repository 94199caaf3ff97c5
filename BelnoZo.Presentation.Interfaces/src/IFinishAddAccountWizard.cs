/*
 * Contract for the final add-account wizard page, which shows a message and the account status and
 * reads back the getting-started choice and the marketing answers.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IFinishAddAccountWizard : IForm
    {
        event ClickEventHandler closeClicked;

        void SetMessage(string pMessage);
        void SetShowGettingStarted(bool pShowGettingStarted);
        bool GetShowGettingStarted();
        void SetShowMarketingQuestions(bool pValue);
        void SetAccountStatus(GUIAccountStatus pAccountStatus);
        void SetShowGettingStartedEnabled(bool pValue);
        /// <summary>
        /// The industry comes back as a string, not as GUIIndustry.
        /// </summary>
        string getIndustry();
        GUIBusinessSize getBusinessSize();
        GUIBusinessUser getUserType();
        GUIWorkLocation getWorkLocation();
    }
}
