/*
 * View contract for activating workspaces, where the presenter adds rows with a reserved drive
 * letter, message, type and required disk space, and activateClicked hands back a string-to-string
 * dictionary.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces
{
    public interface IActivateWorkspaces : IForm
    {
        event genericEventHandler<Dictionary<string, string>> activateClicked;
        event ClickEventHandler cancelClicked;

        void AddWorkspace(string pLabel, string pReservedDriveLetter, bool pFixed, GUIMessageCode pMessage, GUIWorkspaceType pTypeWorkspace, long pRequiredDiskSpace);
        void RemoveWorkspace(string pLabel);
        void SetUnusedDriveLetters(List<string> pDriveLetters);
        /// <summary>
        /// Disk space is a byte count held in a long.
        /// </summary>
        void SetAvailableDiskSpace(long pBytes);
        void SetRequiredDiskSpace(string pLabel, long pBytes);
    }
}
