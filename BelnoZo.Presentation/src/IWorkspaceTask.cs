/*
 * Declares the workspace task contract for activating, opening, connecting, closing,
 * disconnecting, resizing, compacting and removing workspaces. It also covers sync timers and
 * shortcuts, and building a workspace from XML for an account. The end of a close is reported
 * through the CloseDidFinish event, whose delegate type is declared on WorkspaceTask.
 */
using System.Xml;
using BelnoZo.Business;
using Sync;


namespace BelnoZo.Presentation
{
    public interface IWorkspaceTask
    {
        event WorkspaceTask.CloseDidFinishEventHandler CloseDidFinish;

        void activate(Workspace pWorkspace, string pDriveLetter);

        void activate(Workspace pWorkspace);

        bool activateDirectory(Workspace pWorkspace, string pPath);

        void Close(Workspace pWorkspace);

        void Close(Workspace pWorkspace, bool pInterruptArchiving);

        void CloseAsync(Workspace pWorkspace);

        void Connect(Workspace pWs);

        void ConnectAll();

        Workspace CreateFromXml(XmlNode pXml, Account pAccount);

        void removeWorkspace(Workspace pWorkspace);

        void remove(Workspace pWorkspace);

        void Compact(Workspace pWorkspace);

        /// <summary>
        /// The new size is given in whole gigabytes, as an int.
        /// </summary>
        void Resize(Workspace pWorkspace, int sizeInGB);

        void Disconnect(Workspace pWS, SyncState pSyncState);

        /// <summary>
        /// pImport defaults to false only for calls made through this interface type.
        /// </summary>
        void Open(Workspace pWs, bool pImport = false);

        void RemoveShortcuts(string pWorkspaceLabel);

        void resetAllStatuses();

        void setup(Workspace pWs, string pPreferredMountPoint);

        bool CleanupLocalAndRemoteUnisonArchives(Workspace pWorkspace, Account pAccount, Synchronizer pSynchronizer);

        void startSyncTimer(Workspace pWs);

        void stopSyncTimer(Workspace pWs);

        bool IsResizable(Workspace pWs);

        bool IsCompactable(Workspace pWs);

        string CreateActiveDirectoryDefaultLocation(string vaultLabel, string vaultName);
    }
}
