/*
 * Declares a handler that takes batches of replica events and reports through PathEventsHandled or
 * Failed. It exposes HandlingPaths and provides Shutdown. NodeChanged decides from presence flags
 * and nodes on both the filesystem and the archive side.
 */
using DornevioLibrsync.DornevioFile;
using SyncLib.Event;
using SyncLib.Node;
using SyncLib.Queue;
using System;
using System.Collections.Generic;
using IO;

namespace SyncLib.Replica
{
    public interface IPathEventHandler
    {
        event EventHandler<PathEventsHandledEventArgs> PathEventsHandled;
        event EventHandler Failed;

        bool HandlingPaths { get; }

        void HandlePathEvents(List<IReplicaEvent> pReplicaEvents);
        bool NodeChanged(bool pExistsOnFilesystem, INodeInfo pFilesystemNode, bool pExistsInArchive, INodeInfo pArchiveNode);
        void Shutdown();
    }
}
