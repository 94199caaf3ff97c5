/*
 * Declares the internal contract for index error handling. Failed nodes can be given as INodeInfo
 * or INodeEvent, singly or as a sequence. Implementations raise IndexError, report whether no
 * errors exist, and return the stored error records.
 */
using System;
using System.Collections.Generic;
using IO;
using IO.Path;
using Sync.Node;
using SyncLib.Index;

namespace SyncLib.Indexing
{
    internal interface IIndexErrors
    {
        event EventHandler<IndexerErrorEventArgs> IndexError;

        bool AreNodeInfoObjectsEquel(INodeInfo leftNode, INodeInfo rightNode);
        void HandleNodeIndexError(INodeInfo node);
        void HandleNodeIndexErrors(IEnumerable<INodeInfo> nodes);
        void HandleNodeIndexError(INodeEvent node);
        void HandleNodeIndexErrors(IEnumerable<INodeEvent> nodes);
        bool CheckNoIndexErrors();
        IEnumerable<DB.Models.Index> GetIndexErrors();
    }
}
