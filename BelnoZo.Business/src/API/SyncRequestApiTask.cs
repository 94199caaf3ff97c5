/*
 * Asks the storage server whether a workspace may sync and must sync, and turns the answer into
 * local work. runHandler does nothing unless the workspace is still connected. On a successful,
 * allowed and required reply it either flags a full sync, or, for a path sync, feeds the server's
 * event list, or its path list if there are no events, into the local replica as recursive
 * server-to-client events. A root path in the list, or an exception while handling the paths, also
 * flags a full sync.
 */
using System;
using System.Linq;
using BelnoZo.Business.Paths;
using SyncLib.Client.Replica;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using Utilities;
using Sync;
using Logging;
using SyncLib.DB;
using IO.Path;

namespace BelnoZo.Business.API
{
    // BelnoZo.Business's own enums of these names hide the ones the reply and SyncLib's event info use.
    using SyncType = Sync.SyncType;
    using SyncPathType = SyncLib.DB.SyncPathType;
    using SyncDirection = SyncLib.DB.SyncDirection;

    /**
     * This Api Task is used to sync with the server. It will make the same checks that we do with the SyncEngine and SyncManager.
     * It also repairs your connect status if it is offline.
     **/
    public class SyncRequestApiTask : BaseStorageLoggedOnApiTask<SyncRequestApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof (SyncRequestApiTask).Name);

        public SyncRequestApiTask(Account pAcc, Workspace pWs) : base(pWs, pAcc)
        {
            StringArguments["Task"] = "SyncRequest";
            StringArguments["FileserverName"] = pWs.Name;
            // Guide SyncAllowed is based on LocationID so it must be part of the call
            StringArguments["LocationID"] = Settings.LocationID.ToString();
            StringArguments["ClientVersion"] = Settings.ClientVersion.ToString();
        }


        /// <summary>
        /// Only the full-sync branch and the exception branch save the workspace through
        /// WorkspaceFactory.Update. The root-path branch sets FullSyncStatus on the object alone.
        /// </summary>
        public override void runHandler(SyncRequestApiResponse pResponse)
        {
            // Our connect status has been changed to off-line don't do anything here, someone has called SetoOffline()
            if (_objWorkspace == null || _objWorkspace.ConnectStatus != WorkspaceConnectState.Connected)
            {
                return;
            }

            if(pResponse.Success)
            {
                if(pResponse.SyncAllowed)
                {
                    log.Info("Sync is allowed by the server");
                    
                    if(pResponse.SyncRequired)
                    {
                        // Any SyncType other than PathSync is handled as a full sync.
                        if(pResponse.SyncType == SyncType.PathSync)
                        {
                            try
                            {
                                log.Info("Serverside changes have been made: Sync both remote and local changes for " + _objWorkspace.Label);
                                //if the root directory is among the paths, a full sync is needed
                                if (pResponse.PathList.Any(p => string.IsNullOrWhiteSpace(p) || p == "/"))
                                {
                                    log.Info("Paths returned from SyncRequest for " + _objWorkspace.Label +" returned the root directory: scheduling FullSync");
                                    _objWorkspace.FullSyncStatus = FullSyncState.Required; 
                                }
                                // Events take precedence: when the reply has both events and
                                // paths, only EventList is used, while the root check above still
                                // looks at PathList alone.
                                if (pResponse.EventList.Count > 0)
                                {
                                    UseEvents(pResponse);
                                }
                                else if (pResponse.PathList.Count > 0)
                                {
                                    UsePaths(pResponse);
                                }
                            }
                            catch(Exception)
                            {
                                // An exception from the root check, UseEvents or UsePaths falls
                                // back to a full sync and saves the workspace.
                                log.Info("SyncRequest returned that a PathSync is required for " + _objWorkspace.Label +", but parsing the Paths failed: scheduling FullSync");
                                _objWorkspace.FullSyncStatus = FullSyncState.Required;
                                WorkspaceFactory.getInstance().Update(_objWorkspace);
                            }
                        }
                        else
                        {
                            log.Info("SyncRequest returned that a Full Sync is required for " + _objWorkspace.Label);
                            log.Info("Full Sync reason:  " + pResponse.FullSyncReason);
                            _objWorkspace.FullSyncStatus = FullSyncState.Required;              
                            WorkspaceFactory.getInstance().Update(_objWorkspace);
                            return;
                        }
                    }
                    else
                    {
                        log.Info("No serverside changes have been made: Only sync local changes for " + _objWorkspace.Label);
                        //Do nothing.
                        return;
                    }

                }
                else
                {
                    log.Info("Sync is not allowed by the server.");
                    //Do nothing
                    return;
                }
            }
            else
            {
                // Error replies are only logged, and no full sync is flagged.
                log.Error(String.Format("The SyncRequest returned an error Status: {0}", pResponse.Status));
            }
        }

        /// <summary>
        /// Does nothing when no replica is open. Example: the path "Docs/Reports" becomes one
        /// recursive, server-to-client Created event for that directory, passed to CreateEvent with
        /// false as its last argument.
        /// </summary>
        private void UsePaths(SyncRequestApiResponse pResponse)
        {
            IClientLocalReplica selectSingleLocalReplica = ReplicaManager.Get(_objWorkspace.Name);
            if (selectSingleLocalReplica != null)
            {
                // Ignore top level event "Empty path" or "/"
                var filteredPaths = pResponse.PathList.Where(p => !string.IsNullOrWhiteSpace(p) && p != "/").ToList();
               
                foreach (string syncpath in filteredPaths.ToList())
                {
                    IPath evePath = selectSingleLocalReplica.PathFactory.CreateFromRelativePath(syncpath);

                    // Every path is recorded as a Created event for a directory with a recursive
                    // sync type, whatever the server actually changed beneath it.
                    var clientEventInfo = new ClientEventInfo(evePath, EventType.Created, IO.NodeType.Directory)
                                              {EventType = EventType.Created, SyncDirection = SyncDirection.ServerToClient, HighPriority = false, SyncType = SyncPathType.Recursive};

                    selectSingleLocalReplica.ReplicaChanges.CreateEvent(evePath,clientEventInfo, false);
                }
            }
        }

        /// <summary>
        /// Unlike UsePaths, this keeps each event's own event type and node type from the reply and
        /// saves all the events in one SaveEvents call.
        /// </summary>
        private void UseEvents(SyncRequestApiResponse pResponse)
        {
            IClientLocalReplica selectSingleLocalReplica = ReplicaManager.Get(_objWorkspace.Name);
            
            if (selectSingleLocalReplica != null)
            {
                // Ignore top level event "Empty path" or "/"
                var filteredEvents = pResponse.EventList.Where(p => !string.IsNullOrWhiteSpace(p.Path) && p.Path != "/").ToList();
                var events = new System.Collections.Generic.List<Event>();

                foreach (var eve in filteredEvents)
                {
                    // Each event is marked recursive, server-to-client, Open and ForwardRecursive,
                    // with its path resolved by the replica's path factory.
                    var clientEventInfo = new SyncLib.DB.Models.Info.ClientEventInfo(selectSingleLocalReplica.PathFactory.CreateFromRelativePath(eve.Path), eve.EventType, eve.NodeType, SyncPathType.Recursive,
                                                         SyncDirection.ServerToClient, SyncStatus.Open, RecursiveMode.ForwardRecursive, false, false);
                    events.Add(new Event(clientEventInfo));
                }

                selectSingleLocalReplica.ReplicaChanges.SaveEvents(events);
            }
        }
    }
}
