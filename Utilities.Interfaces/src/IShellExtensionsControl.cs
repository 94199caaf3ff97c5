/*
 * Contract for driving shell extensions: start or stop overlays, and send status, paths, settings
 * or queued context event messages.
 */
using ShellExtension.Data;

namespace Utilities.Interfaces
{
    public interface IShellExtensionsControl
    {
        void StopOverlay();
        void StartOverlay();
        string GetOverlayIdentiefier();
        void NotifNewFileserver();
        void SendStatus(string path, Status status);
        void SendPaths(string[] paths);
        void SendSettings(ShellSetting[] settings);
        void Send(string pQueue, ContextEventMessage pMessage);

    }
}
