namespace SyncLib.Client.Syncing
{
    // Written from their users: marker interfaces the classes of this assembly implement and are kept or
    // passed as (DataUploadDownloadManager keeps the monitors apart by direction, SyncHandlerActionLinker and
    // SyncHandleAction.LinkToParent link directory actions, the handlers and SyncInfoHandler implement the rest).

    /// <summary>Upload side of a data monitor (UploadDataMonitor).</summary>
    public interface IUploadDataMonitor : IDataMonitor { }

    /// <summary>Download side of a data monitor (DownloadDataMonitor).</summary>
    public interface IDownloadDataMonitor : IDataMonitor { }

    /// <summary>A handle action that can take child actions (DirectorySyncHandleAction and its create actions).</summary>
    public interface IDirectorySyncHandleAction : ISyncHandleAction { }

    /// <summary>A handle action on one file (FileSyncHandleAction).</summary>
    public interface IFileSyncHandleAction : ISyncHandleAction { }

    /// <summary>A data handler that uploads (UploadDataHandler).</summary>
    public interface IUploadDataHandler : ISyncDataHandler { }

    /// <summary>A data handler that downloads (DownloadDataHandler).</summary>
    public interface IDownloadDataHandler : ISyncDataHandler { }

    /// <summary>Receives ETA and sync state and raises them on (SyncInfoHandler).</summary>
    public interface ISyncInfoHandler : ISyncInfoReceiver, ISyncInfoHandlerNotifier { }
}
