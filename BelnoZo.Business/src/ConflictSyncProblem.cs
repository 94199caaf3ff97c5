using System;
using System.IO;

namespace BelnoZo.Business
{
    /// <summary>
    /// Class to represent a conflict which was found when syncing a file.
    /// </summary>
    public class ConflictSyncProblem : SyncProblem
    {
        /// <summary>
        /// The date stamps and event strings are stored as received; the events are parsed only
        /// when LocalEvent or RemoteEvent is read.
        /// </summary>
        private string _sLocalDstamp = string.Empty;
        private long _lLocalSize = 0;
        private string _sRemoteDstamp = string.Empty;
        private long _lRemoteSize = 0;
        private string _strRemoteEvent = string.Empty;
        private string _strLocalEvent = string.Empty;

        /// <summary>
        /// Constructor of ConflictSyncProblem.
        /// </summary>
        /// <param name="pWorkspace">The workspace the conflict belongs to.</param>
        /// <param name="pSyncPath">The syncpath which has conflict.</param>
        /// <param name="pLocalDstamp">The new local dstamp causing the conflict.</param>
        /// <param name="pLocalSize">The local size.</param>
        /// <param name="pLocalEvent">The local event.</param>
        /// <param name="pRemoteDstamp">The new remote dstamp causing the conflict.</param>
        /// <param name="pRemoteSize">The remote size.</param>
        /// <param name="pRemoteEvent">The remote event.</param>
        public ConflictSyncProblem(Workspace pWorkspace, SyncLib.DB.Models.Event pSyncPath, string pLocalDstamp, long pLocalSize, string pLocalEvent, string pRemoteDstamp, long pRemoteSize, string pRemoteEvent) : base(pWorkspace, pSyncPath, Problems.Sync.SyncError.Conflict)
        {
            _sLocalDstamp = pLocalDstamp;
            _lLocalSize = pLocalSize;
            _strLocalEvent = pLocalEvent;

            _sRemoteDstamp = pRemoteDstamp;
            _lRemoteSize = pRemoteSize;
            _strRemoteEvent = pRemoteEvent;
        }
        #region Properties
        /// <summary>
        /// Access to the local dstamp. 
        /// </summary>
        public string LocalDstamp
        {
            get
            {
                return _sLocalDstamp;
            }
        }

        /// <summary>
        /// Access to the local size.
        /// </summary>
        public long LocalSize
        {
            get
            {
                return _lLocalSize;
            }
        }

        /// <summary>
        /// Access to the remote dstamp.
        /// </summary>
        public string RemoteDstamp
        {
            get
            {
                return _sRemoteDstamp;
            }
        }

        /// <summary>
        /// Access to the remote event.
        /// </summary>
        public FileEvent RemoteEvent
        {
            // The string is parsed again on every read, so a string that cannot be parsed is
            // reported each time this property is read, ToString included.
            get { return ParseEvent(_strRemoteEvent); }
        }

        /// <summary>
        /// Access to the local event.
        /// </summary>
        public FileEvent LocalEvent
        {
            get { return ParseEvent(_strLocalEvent); }
        }

        /// <summary>
        /// Access to the remote replica size.
        /// </summary>
        public long RemoteSize
        {
            get
            {
                return _lRemoteSize;
            }
        }
        #endregion //Properties



        /// <summary>
        /// Method to get a string corresponding to the event that syncronizer(DB) used.
        /// </summary>
        /// <param name="nodeType">The node type of the item.</param>
        /// <param name="eventType">The event type that syncronizer(DB) used.</param>
        public static string ParseSynchronizerEventToUnisonEventString(IO.NodeType nodeType, SyncLib.DB.EventType eventType)
        {
            return ParseEventToString(GetUnisionFileEvent(eventType, nodeType));
        }

        /// <summary>
        /// Method to get the file event corresponding to the unison event string.
        /// </summary>
        /// <param name="pStrEvent">The unison event string.</param>
        /// <returns></returns>
        public static FileEvent ParseEvent(string pStrEvent)
        {
            pStrEvent = pStrEvent.Trim();
            if (pStrEvent.Equals("chgd dir"))
            {
                return FileEvent.ChangedDirectory;
            }
            else if (pStrEvent.Equals("new file"))
            {
                return FileEvent.NewFile;
            }
            else if (pStrEvent.Equals("deleted"))
            {
                return FileEvent.Deleted;
            }
            else if (pStrEvent.Equals("changed"))
            {
                return FileEvent.ChangedFile;
            }
            else if (pStrEvent.Equals("props"))
            {
                return FileEvent.Props;
            }
            else if (pStrEvent.Equals("file"))
            {
                return FileEvent.Unknown;
            }
            else
            {
                DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.UnisonEventParseFailed, "Failed to correctly parse unison output of the events (Unknown event was returned) for conflict: " + Environment.NewLine + "ConflictSyncProblem", null);
                return FileEvent.Unknown;
            }
        }

        /// <summary>
        /// Method to get an syncronizer (DB) event corresponding to the unison file event value.
        /// </summary>
        /// <param name="fileEvent"></param>
        /// <returns></returns>
        public static SyncLib.DB.EventType ParseEvent(FileEvent fileEvent)
        {
            switch (fileEvent)
            {
                case FileEvent.ChangedFile:
                    return SyncLib.DB.EventType.ContentUpdate;

                case FileEvent.ChangedDirectory:
                    return SyncLib.DB.EventType.DirectoryUpdate;

                case FileEvent.Deleted:
                    return SyncLib.DB.EventType.Delete;

                case FileEvent.NewFile:
                    return SyncLib.DB.EventType.New;

                case FileEvent.Props:
                    return SyncLib.DB.EventType.DirectoryUpdate;

                default:
                    return SyncLib.DB.EventType.New;
            }
        }

        /// <summary>
        /// Method to get an syncronizer (DB) event corresponding to the unison file event value.
        /// </summary>
        public static SyncLib.DB.EventType ParseEvent(IO.NodeType type, FileEvent fileEvent)
        {
            switch (type)
            {
                case IO.NodeType.Directory:
                    switch (fileEvent)
                    {
                        case FileEvent.ChangedFile:
                            return SyncLib.DB.EventType.DirectoryUpdate;

                        case FileEvent.ChangedDirectory:
                            return SyncLib.DB.EventType.DirectoryUpdate;

                        case FileEvent.Deleted:
                            return SyncLib.DB.EventType.Delete;

                        case FileEvent.NewFile:
                            return SyncLib.DB.EventType.New;

                        case FileEvent.Props:
                            return SyncLib.DB.EventType.DirectoryUpdate;

                        default:
                            return SyncLib.DB.EventType.New;
                    }

                case IO.NodeType.File:
                    switch (fileEvent)
                    {
                        case FileEvent.ChangedFile:
                            return SyncLib.DB.EventType.ContentUpdate;

                        case FileEvent.ChangedDirectory:
                            return SyncLib.DB.EventType.ContentUpdate;

                        case FileEvent.Deleted:
                            return SyncLib.DB.EventType.Delete;

                        case FileEvent.NewFile:
                            return SyncLib.DB.EventType.New;

                        case FileEvent.Props:
                            return SyncLib.DB.EventType.DirectoryUpdate;

                        default:
                            return SyncLib.DB.EventType.New;
                    }

                default:
                    return SyncLib.DB.EventType.New;
            }
        }

        /// <summary>
        /// Method to get an event corresponding to the syncronizer(DB) event type.
        /// </summary>
        /// <param name="eventType">Syncronizer(DB) EventType</param>
        /// <param name="nodeType">The node type of the item.</param>
        /// <returns></returns>
        public static FileEvent GetUnisionFileEvent(SyncLib.DB.EventType eventType, IO.NodeType nodeType)
        {
            switch (nodeType)
            {
                case IO.NodeType.Directory:
                    switch (eventType)
                    {
                        case SyncLib.DB.EventType.ContentUpdate:
                            return FileEvent.ChangedDirectory;

                        case SyncLib.DB.EventType.Delete:
                            return FileEvent.Deleted;

                        case SyncLib.DB.EventType.New:
                            return FileEvent.ChangedDirectory;

                        case SyncLib.DB.EventType.DirectoryUpdate:
                            return FileEvent.ChangedDirectory;

                        default:
                            DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.UnisonEventParseFailed, "Failed to correctly parse synchronizer event to unison File event string (Unknown  was returned) event type for conflict: " + Environment.NewLine + "ConflictSyncProblem", null);
                            return FileEvent.Unknown;
                    }

                case IO.NodeType.File:
                    switch (eventType)
                    {
                        case SyncLib.DB.EventType.ContentUpdate:
                            return FileEvent.ChangedFile;

                        case SyncLib.DB.EventType.Delete:
                            return FileEvent.Deleted;

                        case SyncLib.DB.EventType.New:
                            return FileEvent.NewFile;

                        // For a file, a DirectoryUpdate can only be a properties change, so it
                        // maps to Props.
                        case SyncLib.DB.EventType.DirectoryUpdate:
                            return FileEvent.Props;

                        default:
                            DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.UnisonEventParseFailed, "Failed to correctly parse synchronizer event to unison File event string (Unknown  was returned) event type for conflict: " + Environment.NewLine + "ConflictSyncProblem", null);
                            return FileEvent.Unknown;
                    }

                default:
                    DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.UnisonEventParseFailed, "Failed to correctly parse synchronizer event to unison File event string (Unknown  was returned) event type for conflict: " + Environment.NewLine + "ConflictSyncProblem", null);
                    return FileEvent.Unknown;
            }
        }

        /// <summary>
        /// Method to get the equivalent string event output to the enum type given.
        /// </summary>
        /// <param name="stringEvent"></param>
        /// <returns></returns>
        protected static string ParseEventToString(FileEvent stringEvent)
        {
            switch (stringEvent)
            {
                case FileEvent.ChangedFile:
                    return "changed";

                case FileEvent.ChangedDirectory:
                    return "chgd dir";

                case FileEvent.Deleted:
                    return "deleted";

                case FileEvent.NewFile:
                    return "new file";

                case FileEvent.Props:
                    return "props";

                case FileEvent.Unknown:
                    return "file";

                default:
                    DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.UnisonEventParseFailed, "Failed to correctly parse file event to unison output string (file was returned) event type for conflict: " + Environment.NewLine + "ConflictSyncProblem", null);
                    return "file";
            }
        }

        /// <summary>
        /// This method is called to update this conflict with new data.
        /// </summary>
        /// <param name="pLocalDstamp">The new local dstamp.</param>
        /// <param name="pLocalSize">The new local size.</param>
        /// <param name="pLocalEvent">The new local event.</param>
        /// <param name="pRemoteDstamp">The new remote dstamp.</param>
        /// <param name="pRemoteSize">The new remote size.</param>
        /// <param name="pRemoteEvent">The new remote event.</param>
        public void update(string pLocalDstamp, long pLocalSize, string pLocalEvent, string pRemoteDstamp, long pRemoteSize, string pRemoteEvent)
        {
            _sLocalDstamp = pLocalDstamp;
            _lLocalSize = pLocalSize;
            _strLocalEvent = pLocalEvent;

            _sRemoteDstamp = pRemoteDstamp;
            _lRemoteSize = pRemoteSize;
            _strRemoteEvent = pRemoteEvent;
        }

        /// <summary>
        /// Overridden ToString method.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Reading LocalEvent and RemoteEvent here parses both strings, so a string that cannot
            // be parsed also reports an error from ToString.
            return FilePath + " [LocalEvent: " + LocalEvent.ToString() + "][RemoteEvent: " + RemoteEvent.ToString() + "][LocalSize: " + LocalSize.ToString() + "][RemoteSize: " + RemoteSize.ToString() + "][LocalDstamp: " + LocalDstamp + "][RemoteDstamp: " + RemoteDstamp + "]";
        }
    }
}
