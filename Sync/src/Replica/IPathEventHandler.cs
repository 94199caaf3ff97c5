/*
 * Contract for a component that takes batches of replica events, raises PathEventsHandled when a
 * batch is handled or Failed, reports through HandlingPaths whether it is busy, and can be shut
 * down.
 */
using Logging;
using IO;
using IO.Path;
using SyncLib;
using SyncLib.DB;
using SyncLib.DB.Models;
using Sync.Messaging.Enum;
using Sync.Node;
using System;
using System.Collections.Generic;

namespace Sync.Replica
{
    public interface IPathEventHandler
    {
        event EventHandler<PathEventsHandledEventArgs> PathEventsHandled;
        event EventHandler Failed;
        bool HandlingPaths { get; }
        void HandlePathEvents(List<IReplicaEvent> pReplicaEvents);
        /// <summary>
        /// Compares a filesystem node with an archive node. Each comes with its own existence flag,
        /// so either side may be absent.
        /// </summary>
        bool NodeChanged(bool pExistsOnFilesystem, INodeInfo pFilesystemNode, bool pExistsInArchive, INodeInfo pArchiveNode);
        void Shutdown();
    }
}
