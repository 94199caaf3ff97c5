/*
 * Same members as IActivateWorkspaces, but used to import an existing account's workspaces, with
 * importClicked handing back a string-to-string dictionary.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces
{
    public interface IAddExistingAccountWizardImportWorkspaces : IForm
    {
        event genericEventHandler<Dictionary<string, string>> importClicked;
        event ClickEventHandler cancelClicked;

        /// <summary>
        /// pRequiredDiskSpace here and the value given to SetAvailableDiskSpace are byte counts.
        /// </summary>
        void AddWorkspace(string pLabel, string pReservedDriveLetter, bool pFixed, GUIMessageCode pMessage, GUIWorkspaceType pTypeWorkspace, long pRequiredDiskSpace);
        void RemoveWorkspace(string pLabel);
        void SetUnusedDriveLetters(List<string> pDriveLetters);
        void SetAvailableDiskSpace(long pBytes);
        void SetRequiredDiskSpace(string pLabel, long pBytes);
    }
}
