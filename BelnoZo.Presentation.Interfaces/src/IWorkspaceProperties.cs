/*
 * Contract for a workspace properties form. The presenter fills it through setters for server
 * label, user name, data location, sync interval and drive letters. It reads the user's edits back
 * through getters and reacts to ok, synchronize, cancel, resize, compact and reindex clicks.
 */
using IO.Path;
using System.Collections.Generic;


namespace BelnoZo.Presentation.Interfaces
{
    public interface IWorkspaceProperties : IForm
    {
        event ClickEventHandler okClicked;
        event ClickEventHandler synchronizeClicked;
        event ClickEventHandler cancelClicked;
        event ClickEventHandler resizeClicked;
        event ClickEventHandler compactClicked;
        event ClickEventHandler reindexClicked;

        bool IsDirectory { get; set; }

        void setFileserverLabel(string pValue);
        void setUserName(string pValue);
        void setDataLocation(string pValue);
        string getDataLocation();
        void setAutoLogon(bool pValue);
        bool getAutoConnect();
        void setSyncInterval(int pValue);
        int getSyncInterval();
        void SetUnusedDriveLetters(List<string> pValue);
        void setSelectedDriveLetter(string pValue, bool pFixed);
        /// <summary>
        /// EnableResize and EnableCompact both have setters and getters, so the presenter can
        /// switch these actions and also check their state.
        /// </summary>
        bool EnableResize { get; set; }
        bool EnableCompact { get; set; }
        int NewDiskSize { get; set; }
        void SetReservedDriveLetter(string pLetter);

        string getSelectedDriveLetter();
        void setDirectServerLink(bool pValue);
    }
}
