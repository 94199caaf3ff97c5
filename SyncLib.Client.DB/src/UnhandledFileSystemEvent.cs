/*
 * Records a raw filesystem watcher event: its relative path, event type and rename flag are kept
 * as strings, and its timestamp is marked as UTC.
 */
using System;
using DB.Models;
using IO.filesystem.Watcher;
using IO;
using DaldeNor;
using IO.Path;
using System.Runtime.Serialization;

namespace SyncLib.Client.DB
{
    [Serializable]
    public class UnhandledFileSystemEvent : Entity
    {
        public string Path { get; set; } = "";
        public string NodeType { get; set; } = "";
        public string EventType { get; set; } = "";
        public string RenameCandidate { get; set; } = "";

        [DateTimeKind(DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        [IgnoreDataMember]
        public bool IsRenameCandidate
        {
            // bool.Parse throws on the empty default, so reading this before RenameCandidate is
            // set fails; IgnoreDataMember excludes this derived view from data-contract
            // serialization.
            get => bool.Parse(RenameCandidate);
            set => RenameCandidate = value.ToString();
        }

        public UnhandledFileSystemEvent() {}
        public UnhandledFileSystemEvent(IFilesystemEvent fsEvent)
        {
            Path = fsEvent.Path.Relative;
            // NodeType stays empty here, so GetNodeType throws until it is set elsewhere.
            NodeType = "";
            EventType = fsEvent.EventType.ToString();
            RenameCandidate = fsEvent.IsRenameCandidate.ToString();
            CreationTime = fsEvent.TimeStamp;
        }

        public NodeType GetNodeType()
        {
            return (NodeType)Enum.Parse(typeof(NodeType), NodeType);
        }
        public FilesystemEventType GetEventType()
        {
            return (FilesystemEventType)Enum.Parse(typeof(FilesystemEventType), EventType);
        }

    }
}
