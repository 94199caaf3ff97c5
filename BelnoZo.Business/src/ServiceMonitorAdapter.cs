/*
 * Bridges application events to the service monitor and turns its server-level changes into
 * controller and workspace availability events. A single shared instance, once started, monitors
 * one controller server plus one storage server per distinct storage URL among the initialized
 * workspaces, and maps each storage server to the workspaces it serves. Outcomes of API requests,
 * pipe posts, sync jobs, persistent connections and network changes become notifyServiceStatus
 * hints, which the monitor consumes because the adapter registers itself as a notifier. Workspace
 * factory updates and deletions add, move or drop storage servers so the map follows the workspace
 * list. Shutdown tears this down and sets the map to null, which several handlers check before
 * doing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Utilities.Threading;
using log4net;
using BelnoZo.Business.ServiceMonitor;
using BelnoZo.Business.API;
using BelnoZo.Business.Pipe;
using BelnoZo.Business.Syncing;

namespace BelnoZo.Business
{
    public class ServiceMonitorAdapter : IServiceAvailabilityNotifier
    {
        /// <summary>
        /// Lazily created shared instance returned by getInstance.
        /// </summary>
        private static ServiceMonitorAdapter _objServiceMonitorAdapter = null;
        private static readonly ILog log = LogManager.GetLogger(typeof(ServiceMonitorAdapter));

        /// <summary>
        /// Server for Settings.ApiUrl with ID Controller; it is not in _dicCache, so lookups by
        /// workspace or host never return it.
        /// </summary>
        protected IServer _objCtrllerServer = null;
        protected ServiceMonitor.ServiceMonitor _objServiceMonitor = null;
        /// <summary>
        /// Maps each storage server to the workspaces whose StorageApiUrl it monitors; workspaces
        /// with equal URLs share one entry. Null after Shutdown.
        /// </summary>
        protected Dictionary<IServer, List<Workspace>> _dicCache = new Dictionary<IServer, List<Workspace>>();
        /// <summary>
        /// 300000 ms, so each server polls every five minutes while any of its services is not
        /// available.
        /// </summary>
        private int _intInterval = 300000;
        /// <summary>
        /// Only feeds the Storage IDs. It grows on every addServer call, even when an existing
        /// server is returned, so the IDs need not be consecutive.
        /// </summary>
        private int _intStorageCounter = 0;

        /// <summary>
        /// Protected so that instances come from getInstance or a subclass.
        /// </summary>
        protected ServiceMonitorAdapter()
        { }

        public static ServiceMonitorAdapter getInstance()
        {
            if (_objServiceMonitorAdapter == null)
            {
                _objServiceMonitorAdapter = new ServiceMonitorAdapter();
            }

            return _objServiceMonitorAdapter;
        }

        /// <summary>
        /// Virtual so a subclass can supply its own monitor.
        /// </summary>
        protected virtual BelnoZo.Business.ServiceMonitor.ServiceMonitor createServiceMonitor()
        {
            return new BelnoZo.Business.ServiceMonitor.ServiceMonitor();
        }

        /// <summary>
        /// Virtual so a subclass can supply its own workspace factory; every use in this class
        /// fetches it through here.
        /// </summary>
        protected virtual WorkspaceFactory getWorkSpaceFactory()
        {
            return WorkspaceFactory.getInstance();
        }

        public void Startup()
        {
            _objServiceMonitor = createServiceMonitor();
            _objServiceMonitor.AvailabilityChanged += new EventHandler<ServerAvailabilityChangedEventArgs>(ServiceMonitor_AvailabilityChanged);
            // Adding the controller also starts its initial status request.
            _objCtrllerServer = _objServiceMonitor.addServer(new Uri(Settings.ApiUrl), "Controller", _intInterval);

            foreach (Workspace objWorkSpace in getWorkSpaceFactory().getInitialized())
            {
                // addServer returns the already-registered server when two workspaces share a
                // storage URL, so the workspace is appended to that server's list.
                IServer objServer = _objServiceMonitor.addServer(new Uri(objWorkSpace.StorageApiUrl), "Storage" + (_intStorageCounter++), _intInterval);
                if (!_dicCache.ContainsKey(objServer))
                {
                    _dicCache.Add(objServer, new List<Workspace>());
                }
                else
                {
                     log.Error("Service not found: " + objServer.ToString());
                }

                _dicCache[objServer].Add(objWorkSpace);
            }

            // Factory events are hooked after the initial scan so later workspace changes adjust
            // the map.
            getWorkSpaceFactory().ObjectsDeleted += new Utilities.CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);
            getWorkSpaceFactory().ObjectsUpdated += new Utilities.CachedFactory<Workspace>.ObjectsUpdatedEventHandler(WorkspaceFactory_ObjectsUpdated);

            registerEventHandlers();

            // Registering as a notifier wires notifyServiceStatus to the monitor's handler.
            _objServiceMonitor.registerNotifier(this);
        }

        public void Shutdown()
        {
            // Any exception during teardown is logged, and the remaining steps are skipped.
            try
            {
                //unregister from cachedfactory event handlers
                getWorkSpaceFactory().ObjectsDeleted -= new Utilities.CachedFactory<Workspace>.ObjectsDeletedEventHandler(WorkspaceFactory_ObjectsDeleted);
                getWorkSpaceFactory().ObjectsUpdated -= new Utilities.CachedFactory<Workspace>.ObjectsUpdatedEventHandler(WorkspaceFactory_ObjectsUpdated);

                if (_objServiceMonitor != null)
                {
                    _objServiceMonitor.unRegisterNotifier(this);
                }

                unRegisterEventHandlers();

                // The controller is removed separately because it is not a key of _dicCache.
                if (_objCtrllerServer != null)
                {
                    _objServiceMonitor.remove(_objCtrllerServer);
                    _objCtrllerServer = null;
                }

                if (_dicCache == null)
                {
                    return;
                }

                // Iterates over copies of the keys and lists because entries are removed inside
                // the loops.
                foreach (IServer objServer in new List<IServer>(_dicCache.Keys))
                {
                    foreach (Workspace objWorkspace in new List<Workspace>(_dicCache[objServer]))
                    {
                        _dicCache[objServer].Remove(objWorkspace);
                    }
                    _dicCache[objServer].Clear();
                    _dicCache.Remove(objServer);
                    if (_objServiceMonitor != null)
                    {
                        _objServiceMonitor.remove(objServer);
                    }
                    
                }
                // From here on getServerForWorkSpace returns null and the change handlers return
                // early.
                _dicCache = null;

                if (_objServiceMonitor != null)
                {
                    _objServiceMonitor.AvailabilityChanged -= new EventHandler<ServerAvailabilityChangedEventArgs>(ServiceMonitor_AvailabilityChanged);
                    _objServiceMonitor = null;
                }
            }
            catch (Exception e)
            {
                log.Error("Failed To stop Service Monitor", e);
            }
        }

        /// <summary>
        /// Only ControllerApi and Pipe are answered, from the controller server; any other service,
        /// or a call before Startup, logs an error and yields Unknown.
        /// </summary>
        public AvailabilityStatus getStatus(Service pService)
        {
            if (pService == Service.ControllerApi || pService == Service.Pipe)
            {
                if (_objCtrllerServer != null)
                {
                    return _objCtrllerServer.getStatus(pService);
                }
            }
            log.Error("Incorrect Service - returning Unknown: " + pService.ToString());
            return AvailabilityStatus.Unknown;
        }

        /// <summary>
        /// A workspace absent from every server's list, such as one that is not initialized, yields
        /// Unknown.
        /// </summary>
        public AvailabilityStatus getStatus(Workspace pWorkSpace, Service pService)
        {
            IServer objServer = this.getServerForWorkSpace(pWorkSpace);

            if (objServer != null)
            {
                return objServer.getStatus(pService);
            }

            return AvailabilityStatus.Unknown;
        }

        /// <summary>
        /// Looks the workspace up by name first; an unknown name gives Unknown.
        /// </summary>
        public AvailabilityStatus getStatus(string pWorkspacename, Service pService)
        {
            Workspace objWorkspace = getWorkSpaceFactory().getByName(pWorkspacename);

            if (objWorkspace == null)
            {
                log.Error("Workspace not found, setting status to: uunknown");

                return AvailabilityStatus.Unknown;
            }

            return getStatus(objWorkspace, pService);
        }

        public void updateServerStatus(Workspace pWorkSpace)
        {
            // Requires a mapped workspace, because getServerForWorkSpace returns null for any
            // other.
            getServerForWorkSpace(pWorkSpace).checkAvailabilityAsync();
        }

        protected void ServiceMonitor_AvailabilityChanged(object sender, ServerAvailabilityChangedEventArgs e)
        {
            // Same main-thread switch as in ServiceMonitor; the call re-enters here on the main
            // thread.
            TypeSafeAsyncThreadSwitcher<Object, ServerAvailabilityChangedEventArgs> switcher =
                    new TypeSafeAsyncThreadSwitcher<Object, ServerAvailabilityChangedEventArgs>(ThreadSwitcherFactory.MainSwitcher);

            if (switcher.SwitchRequired)
            {
                switcher.runAsync(this.ServiceMonitor_AvailabilityChanged, sender, e);
                return;
            }

            // The controller is recognised by ID, and its change is reported as a Service.All hint
            // carrying the ControllerApi status.
            if (_objCtrllerServer != null && e.Server.ID == _objCtrllerServer.ID)
            {
                if (controllerAvailabilityChanged != null)
                {
                    controllerAvailabilityChanged(this, new ServiceAvailabilityNotifierEventArgs(e.Server, Service.All, e.Server.getStatus(Service.ControllerApi)));
                }
            }


            if (_dicCache == null)
            {
                return;
            }

            #region Storages

            if (_dicCache.ContainsKey(e.Server))
            {
                List<Workspace> lstAvailable = new List<Workspace>();
                List<Workspace> lstUnavailable = new List<Workspace>();

                // The statuses are read from the server, so every workspace of one server lands in
                // the same list.
                foreach (Workspace objWorkSpace in _dicCache[e.Server])
                {
                    // Available needs both StorageApi and STunnel Available; Unavailable needs
                    // either one Unavailable. Any other mix, e.g. StorageApi Available and STunnel
                    // Unknown, puts the workspace in neither list, and no event is raised for it.
                    if (_objServiceMonitor.getStatus(e.Server, Service.StorageApi) == AvailabilityStatus.Available && _objServiceMonitor.getStatus(e.Server, Service.STunnel) == AvailabilityStatus.Available)
                    {
                        lstAvailable.Add(objWorkSpace);
                    }
                    else if (_objServiceMonitor.getStatus(e.Server, Service.StorageApi) == AvailabilityStatus.Unavailable || _objServiceMonitor.getStatus(e.Server, Service.STunnel) ==  AvailabilityStatus.Unavailable)
                    {
                        lstUnavailable.Add(objWorkSpace);
                    }
                }

                // Each status gets its own event, raised only when its list is non-empty.
                if (workspaceAvailabilityChanged != null)
                {
                    if (lstAvailable.Count > 0)
                    {
                        workspaceAvailabilityChanged(this, new WorkSpaceAvailabilityChangedEventArgs(lstAvailable, AvailabilityStatus.Available));
                    }
                    if (lstUnavailable.Count > 0)
                    {
                        workspaceAvailabilityChanged(this, new WorkSpaceAvailabilityChangedEventArgs(lstUnavailable, AvailabilityStatus.Unavailable));
                    }
                }
            }

            #endregion

        }

        /// <summary>
        /// Handles three cases: a workspace newly initialized, one no longer initialized, and one
        /// whose storage URL moved. Each branch moves on to the next workspace, so every workspace
        /// that needs a change is handled per call.
        /// </summary>
        protected virtual void WorkspaceFactory_ObjectsUpdated(List<Workspace> arrObjects)
        {
            if (_dicCache == null)
            {
                return;
            }

            foreach (Workspace objWorkSpace in arrObjects)
            {
                // The lookup is by membership in the map, so a workspace's current server is found
                // even after its URL changed.
                IServer objServer = this.getServerForWorkSpace(objWorkSpace);

                if (objServer == null && getWorkSpaceFactory().getInitialized().Contains(objWorkSpace))//add new
                {
                    // A workspace whose storage URL is already monitored joins that server's list.
                    IServer objNewServer = _objServiceMonitor.addServer(new Uri(objWorkSpace.StorageApiUrl), "Storage" + (_intStorageCounter++), _intInterval);
                    if (!_dicCache.ContainsKey(objNewServer))
                    {
                        _dicCache.Add(objNewServer, new List<Workspace>());
                    }

                    _dicCache[objNewServer].Add(objWorkSpace);

                    continue;
                }
                else if (objServer != null && !getWorkSpaceFactory().getInitialized().Contains(objWorkSpace))//remove
                {
                    // A server left with no workspaces is removed from the monitor, which stops
                    // its timer.
                    _dicCache[objServer].Remove(objWorkSpace);
                    if (_dicCache[objServer].Count == 0)
                    {
                        _dicCache.Remove(objServer);
                        _objServiceMonitor.remove(objServer);
                    }

                    continue;
                }
                else if (objServer != null && getWorkSpaceFactory().getInitialized().Contains(objWorkSpace) && !(new Uri(objWorkSpace.StorageApiUrl)).Equals(objServer.ApiUrl))//switch
                {
                    // A moved workspace first leaves its old server, and that server is dropped
                    // once it is empty.
                    _dicCache[objServer].Remove(objWorkSpace);
                    bool bolShutDownServer = false;
                    if (_dicCache[objServer].Count == 0)
                    {
                        _dicCache.Remove(objServer);
                        _objServiceMonitor.remove(objServer);
                        bolShutDownServer = true;
                    }

                    // The workspace always moves onto the server for its new URL; addServer hands
                    // back the registered server when that URL is already known.
                    objServer = _objServiceMonitor.addServer(new Uri(objWorkSpace.StorageApiUrl), "Storage" + (_intStorageCounter++), _intInterval);
                    if (!_dicCache.ContainsKey(objServer))
                    {
                        _dicCache.Add(objServer, new List<Workspace>());
                    }

                    _dicCache[objServer].Add(objWorkSpace);
                    continue;
                }
            }
        }

        /// <summary>
        /// Handles deletions the same way as the no-longer-initialized branch of ObjectsUpdated;
        /// unmapped workspaces are skipped.
        /// </summary>
        protected virtual void WorkspaceFactory_ObjectsDeleted(List<Workspace> arrObjects)
        {

            foreach (Workspace objWorkSpace in arrObjects)
            {
                IServer objServer = this.getServerForWorkSpace(objWorkSpace);
                if (objServer != null && _dicCache != null)
                {
                    _dicCache[objServer].Remove(objWorkSpace);
                    if (_dicCache[objServer].Count == 0)
                    {
                        _dicCache.Remove(objServer);
                        _objServiceMonitor.remove(objServer);
                    }
                }
            }
        }

        #region serverHelperMethods

        /// <summary>
        /// Linear search over every server's list; the first server containing the workspace is
        /// returned.
        /// </summary>
        private IServer getServerForWorkSpace(Workspace pWorkSpace)
		{
            if (_dicCache == null)
            {
                return null;
            }

            foreach (IServer objServer in _dicCache.Keys)
            {
                if (_dicCache[objServer].Contains(pWorkSpace))
                {
                    return objServer;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches only the host part of ApiUrl, which lets hosts reported by persistent
        /// connections resolve to storage servers; the controller is never matched.
        /// </summary>
        private IServer getServerForHostName(string pHost)
        {
            if (_dicCache == null)
            {
                return null;
            }

            foreach (IServer objServer in _dicCache.Keys)
            {
                if (objServer.ApiUrl.Host.Equals(pHost))
                {
                    return objServer;
                }
            }
            return null;
        }

        /// <summary>
        /// The controller is checked first, then the storage servers, by full Uri equality with the
        /// request URL; an unmatched URL gives null.
        /// </summary>
        private IServer getServerForApiRequest(string pURL)
        {
            if (_objCtrllerServer != null && _objCtrllerServer.ApiUrl.Equals(new Uri(pURL)))
            {
                return _objCtrllerServer;
            }
            if (_dicCache == null)
            {
                return null;
            }

            foreach (Server objServer in _dicCache.Keys)
            {

                if (objServer.ApiUrl.Equals(new Uri(pURL)))
                {

                    return objServer;
                }
            }
            return null;
        }

        #endregion


        /// <summary>
        /// These events are static, so Shutdown must detach the handlers explicitly.
        /// </summary>
        private void unRegisterEventHandlers()
        {
            SyncJob.noConnection -= SyncJob_noConnection;
            SyncJob.successfulConnection -= SyncJob_successfulConnection;
            ApiRequest<BaseApiResponse>.OnApiRequestCompleted -= ServiceMonitorAdapter_OnApiRequestCompleted;
            ApiRequest<GetServiceStatusApiResponse>.OnApiRequestCompleted -= ServiceMonitorAdapter_OnApiRequestCompleted;
            Pipe.Pipe.OnPipePostFailed -= Pipe_OnPipePostFailed;
            Pipe.Pipe.OnPipePostSuccess -= Pipe_OnPipePostSuccess;

            NetworkMonitor.networkChanged -= NetworkMonitor_networkChanged;

            
        }
        private void registerEventHandlers()
        {

            SyncJob.noConnection += SyncJob_noConnection;
            SyncJob.successfulConnection += SyncJob_successfulConnection;
            // A static event on a generic type exists once per closed type, so requests typed with
            // BaseApiResponse and with GetServiceStatusApiResponse each need their own
            // subscription.
            ApiRequest<BaseApiResponse>.OnApiRequestCompleted += ServiceMonitorAdapter_OnApiRequestCompleted;
            ApiRequest<GetServiceStatusApiResponse>.OnApiRequestCompleted += ServiceMonitorAdapter_OnApiRequestCompleted;
            Pipe.Pipe.OnPipePostFailed += Pipe_OnPipePostFailed;
            Pipe.Pipe.OnPipePostSuccess += Pipe_OnPipePostSuccess;

            NetworkMonitor.networkChanged += NetworkMonitor_networkChanged;

            // Persistent Connection events
            PersistentConnectionManager.getInstance().Disconnected += PersistentConnection_Disconnected;
            PersistentConnectionManager.getInstance().Connected += PersistentConnection_Connected;
        }


        /// <summary>
        /// A network change marks the controller and each storage server as All/Unknown. The
        /// monitor treats each as an All hint, updates the cache, and sends a fresh status request
        /// to every server whose services were not all Unknown already.
        /// </summary>
        protected void NetworkMonitor_networkChanged(object sender, EventArgs e)
        {
            // Nothing is sent until a notifier subscriber exists, that is, until Startup registers
            // the adapter.
            if (notifyServiceStatus == null)
            {
                return;
            }

            notifyServiceStatus(this, new ServiceAvailabilityNotifierEventArgs(_objCtrllerServer, Service.All, AvailabilityStatus.Unknown));

            if (_dicCache == null)
            {
                return;
            }

            foreach (IServer objServer in _dicCache.Keys)
            {
                if (notifyServiceStatus != null)
                {
                    notifyServiceStatus(this, new ServiceAvailabilityNotifierEventArgs(objServer, Service.All, AvailabilityStatus.Unknown));
                }
            }
        }

        /// <summary>
        /// Pipe post outcomes set the Pipe service on the controller server.
        /// </summary>
        protected void Pipe_OnPipePostSuccess(object sender)
        {
            if (notifyServiceStatus == null)
            {
                return;
            }
            notifyServiceStatus(this, new ServiceAvailabilityNotifierEventArgs(_objCtrllerServer, Service.Pipe, AvailabilityStatus.Available));
        }

        protected void Pipe_OnPipePostFailed(object sender)
        {
            if (notifyServiceStatus == null)
            {
                return;
            }
            notifyServiceStatus(this, new ServiceAvailabilityNotifierEventArgs(_objCtrllerServer, Service.Pipe, AvailabilityStatus.Unavailable));

        }

        protected void ServiceMonitorAdapter_OnApiRequestCompleted(object sender, ApiRequestEventArgs args)
        {
            // Handles every non-status request and failed status requests. A successful status
            // request is only logged, because its content reaches the cache through the Server's
            // own handler.
            if (!(sender is ApiRequest<GetServiceStatusApiResponse>) || (sender is ApiRequest<GetServiceStatusApiResponse> && !args.Success))
            {
                IServer objServer = getServerForApiRequest(args.Url);
                if (objServer != null)
                {

                    // Success maps to Available and failure to Unavailable; e.g. a failed request
                    // to a storage URL becomes a StorageApi Unavailable hint for that server.
                    AvailabilityStatus objAvailabilityStatus = AvailabilityStatus.Available;
                    if (!args.Success)
                    {
                        objAvailabilityStatus = AvailabilityStatus.Unavailable;
                    }
                    if (objServer.Equals(_objCtrllerServer))
                    {
                        log.Info(string.Format("An API request to the ctrller node was completed. With Success: {0}. Switching ControllerApi status to: {1}", args.Success.ToString(), objAvailabilityStatus));
                        notifyServiceStatus(this, new ServiceAvailabilityNotifierEventArgs(objServer, Service.ControllerApi, objAvailabilityStatus));
                    }
                    else
                    {
                        log.Info(string.Format("An API request to a storage node was completed. With Success: {0}. Switching StorageApi status to: {1}", args.Success.ToString(), objAvailabilityStatus));
                        notifyServiceStatus(this, new ServiceAvailabilityNotifierEventArgs(objServer, Service.StorageApi, objAvailabilityStatus));
                    }

                }
            }
            else
            {
                log.Debug("service status response..");
            }
        }

        /// <summary>
        /// Sync jobs report the STunnel service of the workspace's storage server, and the job's
        /// SyncInfo.Name identifies the workspace.
        /// </summary>
        protected void SyncJob_successfulConnection(object sender, EventArgs e)
        {
            SyncJob objSyncJob = sender as SyncJob;

            Workspace objWorkSpace = getWorkSpaceFactory().getByName(objSyncJob.SyncInfo.Name);
            IServer objServer = getServerForWorkSpace(objWorkSpace);

            // Workspaces without a mapped server are ignored.
            if (objServer == null)
            {
                return;
            }
            
            notifyServiceStatus(this, new ServiceAvailabilityNotifierEventArgs(objServer, Service.STunnel, AvailabilityStatus.Available));
        }

        protected void SyncJob_noConnection(object sender, EventArgs e)
        {
            SyncJob objSyncJob = sender as SyncJob;
            Workspace objWorkSpace = getWorkSpaceFactory().getByName(objSyncJob.SyncInfo.Name);
            IServer objServer = getServerForWorkSpace(objWorkSpace);

            if (objServer == null)
			{
			    return;
			}

            notifyServiceStatus(this, new ServiceAvailabilityNotifierEventArgs(objServer, Service.STunnel, AvailabilityStatus.Unavailable));
        }

        /// <summary>
        /// Persistent connection drops and restores set the PersistentConnection service on the
        /// storage server that matches the host.
        /// </summary>
        protected void PersistentConnection_Disconnected(string pHost)
        {
            IServer objServer = getServerForHostName(pHost);

            if (objServer == null)
            {
                return;
            }

            notifyServiceStatus(this, new ServiceAvailabilityNotifierEventArgs(objServer, Service.PersistentConnection, AvailabilityStatus.Unavailable));
        }

        protected void PersistentConnection_Connected(string pHost)
        {
            IServer objServer = getServerForHostName(pHost);


            if (objServer == null)
            {
                return;
            }

            notifyServiceStatus(this, new ServiceAvailabilityNotifierEventArgs(objServer, Service.PersistentConnection, AvailabilityStatus.Available));
        }

        /// <summary>
        /// Raised once per status, carrying the workspaces that became Available or Unavailable.
        /// </summary>
        public event EventHandler<WorkSpaceAvailabilityChangedEventArgs> workspaceAvailabilityChanged;

        /// <summary>
        /// Raised whenever the controller server's availability changes.
        /// </summary>
        public event EventHandler<ServiceAvailabilityNotifierEventArgs> controllerAvailabilityChanged;

        /// <summary>
        /// The ServiceMonitor subscribes to this after Startup; it carries the hints built by the
        /// handlers above.
        /// </summary>
        public event EventHandler<ServiceAvailabilityNotifierEventArgs> notifyServiceStatus;


    }
}
