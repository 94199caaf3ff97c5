/*
 * Keeps one process-wide registry from an id to a NodeCache, so callers using the same id share
 * one cache. Create must run for an id before either Get overload, and RemoveFromCache drops the
 * entry so a later Create builds a fresh cache. Every dictionary access is serialized by locking
 * the dictionary itself.
 */
using System;
using System.Collections.Generic;
using IO;
using IO.Path;

namespace SyncLib.Client.Syncing
{
    public class NodeCacheManager
    {
        private static readonly Object _syncRooth = new Object();

        private static NodeCacheManager _Instance = null;

        public static NodeCacheManager Instance
        {
            get
            {
                // Double-checked: the outer test skips the lock once the instance exists, and the
                // inner test stops two threads that both saw null from each creating an instance.
                if (_Instance == null)
                {
                    lock (NodeCacheManager._syncRooth)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new NodeCacheManager();
                        }
                    }
                }

                return _Instance;
            }
        }

        readonly Dictionary<Guid,NodeCache> _nodeCacheManagers = new Dictionary<Guid, NodeCache>();

        private NodeCacheManager()
        {

        }

        /// <summary>
        /// Only the first call for an id builds a cache from root; later calls return that same
        /// cache and ignore their root argument.
        /// </summary>
        public NodeCache Create(IRootNode root, Guid pId)
        {
            lock( this._nodeCacheManagers )
            {
                if( !this._nodeCacheManagers.ContainsKey( pId ) )
                {
                    this._nodeCacheManagers.Add( pId, new NodeCache( root ) );
                }

                return this._nodeCacheManagers[pId];
            }
        }

        public NodeCache Get(Guid pId)
        {
            lock (this._nodeCacheManagers)
            {
                // The dictionary indexer throws KeyNotFoundException when Create was never called
                // for this id, or it was removed.
                return this._nodeCacheManagers[pId];
            }
        }

        public NodeCache Get(Guid pId, IPath pPath, INodeInfo pNode, NodeCache.NodeLocation location)
        {
            var value = Get(pId);

            // Any location other than Local or Remote adds nothing but still returns the cache.
            switch (location)
            {
                case NodeCache.NodeLocation.Local:
                    value.AddLocal(pPath, pNode);
                break;

                case NodeCache.NodeLocation.Remote:
                    value.AddRemote(pPath, pNode);
                break;
            }

            return value;
        }

        public void RemoveFromCache(Guid pId)
        {
            lock (this._nodeCacheManagers)
            {
                this._nodeCacheManagers.Remove(pId);
            }
        }
    }

    class NodeCacheSession
    {

    }
}
