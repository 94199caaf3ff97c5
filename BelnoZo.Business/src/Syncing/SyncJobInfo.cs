using System;
using IO;
using IO.Path;
using Problems.Sync;

namespace BelnoZo.Business.Syncing
{
    /// <summary>Written from its callers (SyncJob, 068 SyncTask): progress of a legacy sync job, the time left as
    /// "minutes:seconds".</summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int pProgress, string pTimeLeft)
        {
            Progress = pProgress;
            TimeLeft = pTimeLeft;
        }

        public int Progress { get; }
        public string TimeLeft { get; }
    }

    /// <summary>Written from its callers (SyncJob, 068 SyncTask): an error a sync job reports.</summary>
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(ErrorCode pCode)
        {
            Code = pCode;
        }

        public ErrorCode Code { get; }
    }

    /// <summary>Written from its delegate (ErrorReportEventHandler): an error to report, with its code.</summary>
    public class ErrorReportEventArgs : EventArgs
    {
        public ErrorReportEventArgs(ErrorHandling.LogCode pCode, string pMessage)
        {
            Code = pCode;
            Message = pMessage;
        }

        public ErrorHandling.LogCode Code { get; }
        public string Message { get; }
    }

    /// <summary>Written from its delegate (InfoEventHandler): a message a sync job reports.</summary>
    public class InfoEventArgs : EventArgs
    {
        public InfoEventArgs(string pMessage)
        {
            Message = pMessage;
        }

        public string Message { get; }
    }

    /// <summary>Written from its callers (SyncJob, 068 SyncTask): a path that failed to sync, with the reason.</summary>
    public class FailedPathInfo
    {
        public FailedPathInfo(IPath pPath, NodeType pNodeType, SyncError pSyncError, PathOrigin pPathOrigin)
        {
            Path = pPath;
            NodeType = pNodeType;
            SyncError = pSyncError;
            PathOrigin = pPathOrigin;
        }

        public IPath Path { get; }
        public NodeType NodeType { get; }
        public SyncError SyncError { get; set; }
        public PathOrigin PathOrigin { get; }
    }

    /// <summary>
    /// Written from its callers (SyncJob from Unison's conflict lines, NewSyncJob from the two nodes of a conflicting
    /// event, 068 SyncTask): a path changed on both sides, with each side's event, size and time of change.
    /// </summary>
    public class ConflictInfo
    {
        public ConflictInfo()
        {
        }

        /// <summary>From the local and remote nodes of a path and the compared events (a node may be null: deleted).</summary>
        public ConflictInfo(INodeInfo pLocal, INodeInfo pRemote, SyncLib.Client.Syncing.ICompareEvent pCompareEvent)
        {
            IPath path = pLocal?.Path ?? pRemote?.Path;
            FileName = path?.Relative ?? pCompareEvent.Event.Path;
            LocalEventEnum = pCompareEvent.ConflictTypes.LocalEventType;
            RemoteEventEnum = pCompareEvent.ConflictTypes.RemoteEventType;
            LocalEvent = LocalEventEnum.ToString();
            RemoteEvent = RemoteEventEnum.ToString();
            if (pLocal is IFileNode localFile)
            {
                LocalSize = localFile.Size;
                LocalDstamp = DaldeNor.UnixTimeStamp.UnixTimeToDateTime(localFile.LastWriteTimeUtc).ToString("o");
            }
            if (pRemote is IFileNode remoteFile)
            {
                RemoteSize = remoteFile.Size;
                RemoteDstamp = DaldeNor.UnixTimeStamp.UnixTimeToDateTime(remoteFile.LastWriteTimeUtc).ToString("o");
            }
        }

        public string FileName { get; set; }
        public string DisplayFileName => FileName;
        public bool ConflictSignalled { get; set; }
        public string LocalEvent { get; set; }
        public string RemoteEvent { get; set; }
        public FileEvent LocalEventType { get; set; }
        public FileEvent RemoteEventType { get; set; }
        public SyncLib.DB.EventType LocalEventEnum { get; set; }
        public SyncLib.DB.EventType RemoteEventEnum { get; set; }
        public long LocalSize { get; set; }
        public long RemoteSize { get; set; }
        public string LocalDstamp { get; set; }
        public string RemoteDstamp { get; set; }

        public string LocalTostring() => string.Format("{0} size {1} changed {2}", LocalEventEnum, LocalSize, LocalDstamp);

        public string RemoteToString() => string.Format("{0} size {1} changed {2}", RemoteEventEnum, RemoteSize, RemoteDstamp);

        public override string ToString() => string.Format("{0} [local: {1}] [remote: {2}]", FileName, LocalTostring(), RemoteToString());
    }
}

namespace BelnoZo.Business.Syncing.NewSyncEngine
{
    /// <summary>Written from its callers (NewSyncJob, 068 NewSyncTask): sync progress in percent and the time left.</summary>
    public class ProgressUpdatedEventArgs : System.EventArgs
    {
        public ProgressUpdatedEventArgs(byte pPercentage, System.TimeSpan pEta)
        {
            Percentage = pPercentage;
            ETA = pEta;
        }

        public byte Percentage { get; }
        public System.TimeSpan ETA { get; }
    }
}

namespace BelnoZo.Business
{
    /// <summary>Written from the virtual drives (vDriveType property): the kind of each drive class.</summary>
    public enum vDriveType
    {
        Directory,
        EncFS,
        SolFSV5,
        SPARSE_FOR_MAC,
        WebDAV
    }
}
