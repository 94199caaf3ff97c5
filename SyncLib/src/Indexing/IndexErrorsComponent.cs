/*
 * Records indexing errors for nodes and node events in the index info store and notifies listeners
 * through the IndexError event. Each handler turns a node, or each node of a batch, into an
 * IndexData entry. The entry holds its relative path, its parent's relative path, its node type,
 * the event type when there is one, and an index type derived from the indexer status read at that
 * moment. Entries are stored first and the event is raised after, once per call. Query methods
 * report whether errors remain, and entries with the NODE reason take precedence over unresolved,
 * non-ignored errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IO;
using SyncLib.DB;
using SyncLib.DB.Indexing;
using SyncLib.DB.Models;
using SyncLib.DB.UnitOfWork;
using Sync.Node;
using Sync.Utilities;
using SyncLib.Archive;
using SyncLib.Index;

namespace SyncLib.Indexing
{
    internal class IndexErrorsComponent : IIndexErrors
    {
        /// <summary>
        /// When this is null, each Handle method returns without storing anything or raising the
        /// event.
        /// </summary>
        private readonly SyncLib.Index.IIndexInfo indexInfo;
        /// <summary>
        /// Its Status is read at each error, not copied at construction, so status changes made
        /// through the same object show up in later records.
        /// </summary>
        private readonly IndexerStatusComponent indexerStatus;
        public event EventHandler<SyncLib.Index.IndexerErrorEventArgs> IndexError;

        public IndexErrorsComponent(SyncLib.Index.IIndexInfo indexInfo, IndexerStatusComponent indexerStatus)
        {
            this.indexInfo = indexInfo;
            this.indexerStatus = indexerStatus;
        }

        #region IIndexCommunication

        /// <summary>
        /// Nodes of different types never match; otherwise the comparison uses the IFileNode or
        /// IDirectoryNode Equals for those types, and falls back to the node's plain Equals for any
        /// other type.
        /// </summary>
        public bool AreNodeInfoObjectsEquel(IO.INodeInfo leftNode, IO.INodeInfo rightNode)
        {
            if (leftNode.Type != rightNode.Type)
            {
                return false;
            }

            if (leftNode.Type == NodeType.File)
            {
                return (leftNode as IFileNode).Equals(rightNode as IFileNode);
            }
            else if (leftNode.Type == NodeType.Directory )
            {
                return (leftNode as IDirectoryNode).Equals(rightNode as IDirectoryNode);
            }
            else
            {
                return leftNode.Equals(rightNode);
            }
        }

        public void HandleNodeIndexError(INodeInfo node)
        {
            // Save node to error file
            if (indexInfo == null)
            {
                return;
            }

            if (node == null)
            {
                return;
            }

            // A bare node has no event, so EventType is left null; Parent is the relative form of
            // the parent path.
            Shared.Index.IndexData indexData = new Shared.Index.IndexData
            {
                RelativePath = node.Path.Relative,
                Parent = node.Path.Parent.Relative,
                IndexType = Convert(this.indexerStatus.Status),
                NodeType = node.Type,
                EventType = null,
            };

            indexInfo.AddError(indexData);

            // Raised only after AddError returns, so a handler runs after the entry has been
            // handed to the store.
            IndexError?.Invoke(this, new SyncLib.Index.IndexerErrorEventArgs(indexData));
        }

        public void HandleNodeIndexErrors(IEnumerable<INodeInfo> nodes)
        {
            // Save node to error file
            if (indexInfo == null)
            {
                return;
            }

            List<Shared.Index.IndexData> data = new List<Shared.Index.IndexData>();

            // One entry is built per node, with the indexer status read again for each item, and
            // all entries are stored by a single AddErrors call.
            foreach (INodeInfo node in nodes)
            {
                data.Add(new Shared.Index.IndexData
                {
                    RelativePath = node.Path.Relative,
                    Parent = node.Path.Parent.Relative,
                    IndexType = Convert(this.indexerStatus.Status),
                    NodeType = node.Type,
                    EventType = null,
                });
            }

            indexInfo.AddErrors(data);

            // The event fires once for the whole batch, even when nodes is empty and data holds no
            // entries.
            IndexError?.Invoke(this, new SyncLib.Index.IndexerErrorEventArgs(data));
        }

        public void HandleNodeIndexError(INodeEvent node)
        {
            // Save node to error file
            if (indexInfo == null)
            {
                return;
            }

            if (node == null)
            {
                return;
            }

            // Same as the node form, except that EventType carries the event's type so the record
            // shows which change failed.
            Shared.Index.IndexData indexData = new Shared.Index.IndexData
            {
                RelativePath = node.Node.Path.Relative,
                Parent = node.Node.Path.Parent.Relative,
                IndexType = Convert(this.indexerStatus.Status),
                NodeType = node.Node.Type,
                EventType = node.EventType,
            };

            indexInfo.AddError(indexData);

            IndexError?.Invoke(this, new SyncLib.Index.IndexerErrorEventArgs(indexData));
        }

        public void HandleNodeIndexErrors(IEnumerable<INodeEvent> nodes)
        {
            // Save node to error file
            if (indexInfo == null)
            {
                return;
            }

            List<Shared.Index.IndexData> data = new List<Shared.Index.IndexData>();

            foreach (INodeEvent node in nodes)
            {
                data.Add(new Shared.Index.IndexData
                {
                    RelativePath = node.Node.Path.Relative,
                    Parent = node.Node.Path.Parent.Relative,
                    IndexType = Convert(this.indexerStatus.Status),
                    NodeType = node.Node.Type,
                    EventType = node.EventType,
                });
            }

            indexInfo.AddErrors(data);

            IndexError?.Invoke(this, new SyncLib.Index.IndexerErrorEventArgs(data));
        }

        /// <summary>
        /// Returns true only when the store has no entries with the NODE reason and no unresolved
        /// errors that are not ignored; either kind alone makes it false.
        /// </summary>
        public bool CheckNoIndexErrors()
        {
            if (indexInfo.GetAllByReason(IndexReason.NODE).Count() > 0)
            {
                return false;
            }

            if (indexInfo.GetUnresolvedAndNotIgnoredErrors().Count() > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// NODE-reason entries win. Unresolved errors are returned only when there are none, and an
        /// empty list, not null, is returned when neither query finds anything.
        /// </summary>
        public IEnumerable<SyncLib.DB.Models.Index> GetIndexErrors()
        {
            IEnumerable<SyncLib.DB.Models.Index> byReason = indexInfo.GetAllByReason(IndexReason.NODE);

            if (byReason.Count() > 0)
            {
                return byReason;
            }

            IEnumerable<SyncLib.DB.Models.Index> byUnresolvedErrors = indexInfo.GetUnresolvedAndNotIgnoredErrors();

            if (byUnresolvedErrors.Count() > 0)
            {
                return byUnresolvedErrors;
            }

            return new List<SyncLib.DB.Models.Index>();
        }
        #endregion IIndexCommunication

        #region Conversions

        /// <summary>
        /// Maps the indexer phase to the stored index type; a status other than the three listed is
        /// recorded as FULL_INDEX.
        /// </summary>
        private IndexType Convert(IndexerStatus indexStatus)
        {
            switch (indexStatus)
            {
                case IndexerStatus.FullIndex:
                    return IndexType.FULL_INDEX;
                case IndexerStatus.PathIndex:
                    return IndexType.PATH_INDEX;
                case IndexerStatus.FilesystemIndex:
                    return IndexType.FILESYSTEM_INDEX;
                default:
                    return IndexType.FULL_INDEX;
            }
        }

        #endregion Conversions
    }
}
