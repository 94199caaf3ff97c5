/*
 * Wizard page contract for creating a team fileserver and a personal fileserver. Each label edit
 * raises its own changed event carrying the new text. The presenter validates the label and
 * reports the result through the matching Set...ValidationStatus call, and it reports overall
 * validity through SetFormIsValid. Each drive letter is picked from the list given to
 * SetUnusedDriveLetters, and the presenter reads the choice back with the per-fileserver getters.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces
{
    public interface IAddAccountWizardCreateWorkspace : IForm
    {
        event ClickEventHandler moreInfoClicked;
        event ClickEventHandler continueClicked;
        event ClickEventHandler cancelClicked;
        /// <summary>
        /// The validation events use ChangedEventHandler and are separate from the label-changed
        /// events, which carry the label text.
        /// </summary>
        event ChangedEventHandler validateTeamFileserver;
        event ChangedEventHandler validatePersonalFileserver;
        event genericEventHandler<string> teamFileserverLabelChanged;
        event genericEventHandler<string> personalFileserverLabelChanged;

        string GetTeamFileserverLabel();
        void SetTeamFileserverLabel(string pLabel);
        string GetPersonalFileserverLabel();
        void SetPersonalFileserverLabel(string pLabel);
        bool GetCreateTeamFileserver();
        void SetCreateTeamFileserver(bool pCreate);
        bool GetCreatePersonalFileserver();
        void SetCreatePersonalFileserver(bool pCreate);
        void SetUnusedDriveLetters(List<string> pDriveLetters);
        string GetTeamFileserverDriveLetter();
        string GetPersonalFileserverDriveLetter();
        void SetTeamFileserverValidationStatus(GUIValidationStatus pValue);
        void SetPersonalFileserverValidationStatus(GUIValidationStatus pValue);
        void SetFormIsValid(bool pValue);
        void SetEnablePersonalFileserver(bool pValue);
    }
}
