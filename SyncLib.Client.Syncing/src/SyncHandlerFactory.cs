/*
 * Builds the sync handler for a compare event by composing a handler type name from the event and
 * creating it through reflection. The factory is a lazily created, thread-safe singleton. Any
 * failure to find or construct the type is logged and turned into a null handler.
 */
using Sync.Node;
using Sync.Replica;
using DaldeNor;
using System;
using System.Linq;
using System.Reflection;
using SyncLib.DB;
using Logging;

namespace SyncLib.Client.Syncing
{
    using DB = SyncLib.DB;
    public class SyncHandlerFactory : ISyncHandlerFactory
    {
        private static object _Syncroot = new object();
        private static SyncHandlerFactory _Instance = null;
        private static Assembly assembly = null;

        public static SyncHandlerFactory Instance
        {
            get
            {
                // Double-checked locking: the outer check avoids the lock once the instance
                // exists, and the inner check stops two waiting threads from each creating one.
                if (_Instance == null) // Avoid locking a synchronized method if possible for performance gains
                {
                    lock (_Syncroot) // While threads can be in queue waiting for each other, only once thread will be able to create the singleton
                    {
                        if (_Instance == null) // But the other threads must check before creating the singleton
                        {
                            _Instance = new SyncHandlerFactory();
                        }
                    }
                }
                return _Instance;
            }
        }

        private SyncHandlerFactory() { }

        public ISyncHandler CreateHandler(IIdentifiable pUniqueSyncjobId, ICompareEvent pEvent, ILocalReplica pLocal, IRemoteReplica pRemote, ISyncNodeCache nodeCache, ILog syncLog)
        {
            try
            {
                // When the name matches no type, Type.GetType returns null and CreateInstance
                // throws. That exception and constructor errors are caught below, so callers only
                // see null.
                return (ISyncHandler)Activator.CreateInstance(Type.GetType(GetTypeString(pEvent)), new object[] { pUniqueSyncjobId, pEvent, pLocal, pRemote, nodeCache, syncLog });
            }
            catch (Exception e)
            {
                syncLog?.Error("Error creating handler " + e.Message, e);
                return null;
            }
        }

        private string GetTypeString(ICompareEvent pEvent)
        {
            // The first loaded assembly whose full name contains this text is cached in a static
            // field and reused for every later lookup.
            if (assembly == null)
                assembly = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.Contains("SyncLib.Client.Syncing")).FirstOrDefault();

            // This rewrites the type on the event itself, before EventType is read below, so
            // callers holding the event also see the new value.
            if (pEvent.Event.GetEventType() == SyncLib.DB.EventType.delete_permanently)
            {
                pEvent.Event.SetEventType(SyncLib.DB.EventType.delete);
            }

            var syncType = pEvent.Event.SyncType;
            if (syncType.Contains("Change"))
            {   // Nomenclature is different:
                // For example, SyncType "RemoteChange" becomes the namespace segment "Remote".
                syncType = syncType.Replace("Change", "");
            }
            string eventType = pEvent.Event.EventType;
            // A conflict replaces the event type entirely, so every conflicting event of a sync
            // type and node type maps to one Conflict class.
            if (pEvent.IsConflict)
            {
                eventType = "Conflict";
            }
            string prefix = "";
            // The Revert prefix applies only to local changes marked as revert events; a remote
            // revert uses the plain class.
            if (pEvent.Event.GetSyncType() == DB.SyncPathType.LocalChange && pEvent.Event.IsRevertEvent)
            {
                prefix = "Revert";
            }
            // For example, a non-conflict remote delete gives
            // "SyncLib.Client.Syncing.Remote.<NodeType>.delete", followed by the assembly name as
            // an assembly-qualified name.
            return "SyncLib.Client.Syncing." + syncType + "." + pEvent.Event.NodeType + "." + prefix + eventType + ", " + assembly.FullName;
        }
    }
}
