namespace BelnoZo.Presentation.Interfaces
{
    /// <summary>
    /// Dialog contract: handlers subscribe to these click events, and the chosen name is shown
    /// through SetFileOrFolderName.
    /// </summary>
    public interface ISetNotification : IForm
    {
        /// <summary>
        /// Raised when the user saves the notification setting.
        /// </summary>
        event ClickEventHandler saveClicked;
        event ClickEventHandler cancelClicked;
        event ClickEventHandler onlineClicked;

        /// <summary>
        /// Sets the filename or folder name in the text box which is next to save file or folder button for sending a download link
        /// </summary>
        void SetFileOrFolderName(string pFilename);

    }
}
