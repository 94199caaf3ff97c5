/*
 * Tracks per-service availability for each monitored API endpoint and turns status reports into
 * change events. Each Server keeps a locked map from service to status, seeded with Unknown for
 * every service except the aggregate All, and refreshes it by sending a service-status request.
 * That request's reply, or a synthesized unreachable reply when no network is up, flows through
 * GetServiceStatusApiTask_OnApiMsgHandled into processServicesInfo. processServicesInfo updates
 * the map, keeps the polling timer running while any service is not available and stops it
 * otherwise, then raises AvailabilityChanged with the changed services. ServiceMonitor holds
 * servers keyed by URL, forwards their events as server-level events, and applies status hints
 * from registered notifiers on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using BelnoZo.Business.API;
using Utilities.Threading;
using log4net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.NetworkInformation;

namespace BelnoZo.Business.ServiceMonitor
{
    public class Server : IServer
    {
        /// <summary>
        /// Polling period handed to System.Timers.Timer.Interval, so it is in milliseconds.
        /// </summary>
        int _intInterval;
        string _strId;
        Uri _uriApiUri;
        Timer _objTimer;
        /// <summary>
        /// Last known status per service; Service.All never becomes a key, since the constructor
        /// skips it and updateCache expands All into the existing keys. Every read and write
        /// through updateCache, getStatus and getCachedStatus locks on this dictionary.
        /// </summary>
        Dictionary<Service, AvailabilityStatus> _dicCache;

        private static readonly ILog log = LogManager.GetLogger(typeof(Server));

        /// <summary>
        /// Raised from processServicesInfo with the services whose status changed; when the
        /// aggregate All changed, the list holds every cached service instead.
        /// </summary>
        public event EventHandler<ServiceAvailabilityChangedEventArgs> AvailabilityChanged;

        public Uri ApiUrl
        {
            get
            {
                return _uriApiUri;
            }
            set
            {
                _uriApiUri = value;
            }
        }

        public string ID
        {
            get
            {
                return _strId;
            }
            set
            {
                _strId = value;
            }
        }


        /// <summary>
        /// The timer is created here but not started; polling begins only through startTimer or
        /// when processServicesInfo finds a service that is not available.
        /// </summary>
        public Server(Uri pApiUri, string pId, int pInterval)
        {
            _strId = pId;
            _uriApiUri = pApiUri;
            _intInterval = pInterval;

            _dicCache = new Dictionary<Service, AvailabilityStatus>();

            initTimer();

            // Seeds each concrete service with Unknown so getStatus finds an entry and the first
            // real report counts as a change.
            foreach (Service objService in Enum.GetValues(typeof(Service)))
            {
                if (objService != Service.All)
                {
                    updateCache(objService, AvailabilityStatus.Unknown);
                }
            }
        }

        /*
         * Updates the cache
         * If pService == Service.All, the cache gets updated for all services
         */
        public void updateCache(Service pService, AvailabilityStatus pAvailabilityStatus)
        {

            // All is not stored itself: each existing key gets the same status through a recursive
            // call that takes the single-service branch.
            if (pService == Service.All)
            {
                List<Service> lstServicesThatChanged = new List<Service>();
                // Iterates over a copy of the keys because the recursive call writes into the
                // dictionary.
                foreach (Service objService in new List<Service> (_dicCache.Keys))
                {

                    if (getStatus(objService) != pAvailabilityStatus && pAvailabilityStatus != AvailabilityStatus.Unknown)
                    {
                        lstServicesThatChanged.Add(objService);
                    }

                    updateCache(objService, pAvailabilityStatus);
                }
            }
            else
            {
                lock (_dicCache)
                {
                    // Overwrites a known service; an unseen one is added, so the map can grow
                    // beyond the seeded set.
                    if (_dicCache.ContainsKey(pService))
                    {
                        _dicCache[pService] = pAvailabilityStatus;
                        return;
                    }
                    _dicCache.Add(pService, pAvailabilityStatus);
                }
            }
        }

        /// <summary>
        /// Missing services are logged as errors and reported as Unknown; the log call runs after
        /// the lock is released.
        /// </summary>
        public AvailabilityStatus getStatus(Service pService)
        {
            lock (_dicCache)
            {
                if (_dicCache.ContainsKey(pService))
                {
                    return _dicCache[pService];
                }
            }
            log.Error("Service Not Found: " + pService.ToString());

            return AvailabilityStatus.Unknown;
        }

        /// <summary>
        /// For a single service this is getStatus. For All it folds the cache into one value: if
        /// every service holds the same status, e.g. all Available, that status is returned, and
        /// any mix, e.g. Available and Unknown, gives Unknown.
        /// </summary>
        private AvailabilityStatus getCachedStatus(Service pService)
        {
            if (pService != Service.All)
            {
                return getStatus(pService);
            }
            lock (_dicCache)
            {
                List<AvailabilityStatus> lstStatuses = _dicCache.Values.Distinct().ToList();
                return lstStatuses.Count == 1 ? lstStatuses[0] : AvailabilityStatus.Unknown;
            }
        }

        //zet de status per service
        public virtual void checkAvailabilityAsync()
        {
            // Each check uses a fresh task whose handler is attached before sending; the handler
            // detaches itself once it runs.
            IApiTask<GetServiceStatusApiResponse> objGetServiceStatusApiTask = ApiTaskFactory.getInstance().CreateGetServiceStatusApiTask(_uriApiUri.AbsoluteUri);
            objGetServiceStatusApiTask.OnApiMsgHandled += GetServiceStatusApiTask_OnApiMsgHandled;
            // With no network interface up, nothing is sent. A ServerUnreachable response is built
            // and passed to the same handler synchronously, so the offline path marks services
            // Unavailable exactly as a real unreachable reply would.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                ApiMsgHandledEventArgs<GetServiceStatusApiResponse> objArgs = new ApiMsgHandledEventArgs<GetServiceStatusApiResponse>(new GetServiceStatusApiResponse((int)ApiStatusCode.ApiError_ServerUnreachable, "The server is unreachable, or a server error has occurred. Please check your internet connection, and try again later."));
                GetServiceStatusApiTask_OnApiMsgHandled(objGetServiceStatusApiTask, objArgs);
                return;
            }
            objGetServiceStatusApiTask.sendAsync();
        }

        /// <summary>
        /// Called from ServiceMonitor.remove; after this the timer no longer triggers status
        /// requests.
        /// </summary>
        public void Stop()
        {
            log.Info("Timer stop req. received - stopping Timer for: " + ApiUrl);
            _objTimer.Elapsed -= new ElapsedEventHandler(timerElapsed);
            _objTimer.Stop();
        }

        public override string ToString()
        {
            String objStringToBeReturned = base.ToString() + " - ";

            // Yields the base type name followed by entries such as ControllerApi[Available] for
            // each cached service.
            foreach (Service objService in _dicCache.Keys)
            {
                objStringToBeReturned = objStringToBeReturned + objService + "[" + _dicCache[objService] + "]";
            }

            return objStringToBeReturned;
        }

        private void initTimer()
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread and, by default, repeats
            // every Interval, so each tick sends a new status request until the timer is stopped.
            _objTimer = new Timer();
            _objTimer.Interval = _intInterval;
            _objTimer.Elapsed += new ElapsedEventHandler(timerElapsed);
        }

        private void timerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            checkAvailabilityAsync();
        }

        /// <summary>
        /// Leaves an already running timer alone, so repeated calls do not restart the interval.
        /// </summary>
        public void startTimer()
        {
            if (_objTimer == null)
            {
                initTimer();
            }

            if (!_objTimer.Enabled)
            {
                _objTimer.Start();
            }
        }

        /// <summary>
        /// Converts the API reply into the service map that processServicesInfo expects.
        /// </summary>
        protected void GetServiceStatusApiTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetServiceStatusApiResponse> e)
        {
            Dictionary<Service, Dictionary<string, string>> dicInitializedServices = null;
            (sender as GetServiceStatusApiTask).OnApiMsgHandled -= GetServiceStatusApiTask_OnApiMsgHandled;
            // A successful reply carries one dictionary per service, and processServicesInfo reads
            // the Status entry of each.
            if (e.Response.Success)
            {
                dicInitializedServices = e.Response.Services;
            }
            else
            {
                // Any other failure yields an empty map, which processServicesInfo treats as a
                // reason to keep polling while changing no status.
                dicInitializedServices = new Dictionary<Service, Dictionary<string, string>>();
                if (e.Response.Status == (int)ApiStatusCode.ApiError_ServerUnreachable)
                {
                    // An unreachable server is expressed as one All entry with Status Unavailable,
                    // which processServicesInfo spreads across every cached service.
                    Dictionary<string, string> objInitializedSingleService = new Dictionary<string, string>();
                    objInitializedSingleService.Add("Type", Service.All.ToString("G"));
                    objInitializedSingleService.Add("Status", AvailabilityStatus.Unavailable.ToString("G"));
                    dicInitializedServices.Add(Service.All, objInitializedSingleService);
                }
                
            }

            processServicesInfo(dicInitializedServices);
        }

        private void processServicesInfo( Dictionary<Service, Dictionary<string, string>> pServices)

		{
            List<Service> lstChangedServices = new List<Service>();
            
            // Starting true for an empty map keeps the timer running after a failed reply that
            // named no services.
            bool bolSomeServiceIsUnavailable = pServices.Count == 0;
            foreach (Service objService in new List<Service>(pServices.Keys))
            {
                // Each entry must carry a Status key; the dictionary indexer throws
                // KeyNotFoundException otherwise.
                string strAvailabilityStatus = pServices[objService]["Status"];
                AvailabilityStatus objInputService;
                if (Enum.IsDefined(typeof(AvailabilityStatus), strAvailabilityStatus))//if no valid status is given it will set the status to unknown. This could happen if a new status is implemented in the server but not on the client
                {
                    objInputService = (AvailabilityStatus)Enum.Parse(typeof(AvailabilityStatus), strAvailabilityStatus);
                }
                else
                {
                    objInputService = AvailabilityStatus.Unknown;
                }
                
                // For All this compares against the folded cache value, so an All report counts as
                // changed whenever the cached services disagree with it or with each other.
                AvailabilityStatus objCachedService = getCachedStatus(objService);
                
                if (objInputService != objCachedService)
                {
                    lstChangedServices.Add(objService);

                    AvailabilityStatus objStatus = objInputService;
                    // A service reported back after being Unavailable is re-verified by a
                    // service-specific test when the factory supplies one, and the test's verdict
                    // is what gets cached; without a test the reported status is used as is.
                    if ((objInputService == AvailabilityStatus.Available) && (objCachedService == AvailabilityStatus.Unavailable))
                    {
                        IAvailabilityTest objAvailabilityTest = AvailabilityTestFactory.getInstance().getTest(objService);
                        if (objAvailabilityTest != null)
                        {
                            objStatus = objAvailabilityTest.testAvailability(pServices[objService]);
                        }

                    }
                    
                    // For All this sets every cached service to the same status.
                    updateCache(objService, objStatus);
                    
                }
                // Uses both the reported and the cached status to decide whether to keep polling.
                if (objInputService != AvailabilityStatus.Available || getCachedStatus(objService) != AvailabilityStatus.Available)
                {
                    
                    bolSomeServiceIsUnavailable = true; //starttimer only if at least one service is unavailable
                }
            }
            
            
            // For example, an unreachable reply leaves the input Unavailable, so the timer keeps
            // running; only a reply in which every listed service is both reported and cached as
            // Available stops it.
            if (bolSomeServiceIsUnavailable)
            {
                if (_objTimer == null)
                {

                    this.initTimer();
                }
                if (_objTimer.Enabled)
                {
                    log.Info("Connection still off line - timer already running for " + ApiUrl);


                }
                else
                {
                    log.Info("Connection off line - starting timer for " + ApiUrl);

                    _objTimer.Start();
                }

            }
            else
            {
                log.Info("Connection on line - stopping Timer for " + ApiUrl);

                _objTimer.Stop(); //stop the timer after all services are back online
            }

            
            //Check for Service.All standing
            if (lstChangedServices.Contains(Service.All))
            {
                // A change to All stands for every service, so the list is replaced by all cached
                // keys before the event is raised.
                lstChangedServices.RemoveRange(0, lstChangedServices.Count);
                lock (_dicCache)
                {
                    foreach (Service objService in _dicCache.Keys)
                    {
                        lstChangedServices.Add(objService);
                    }
                }
            }
            // No event is raised when nothing changed, as with the empty map from a failed reply.
            if (lstChangedServices.Count > 0 && AvailabilityChanged != null)
            {
                AvailabilityChanged(this, new ServiceAvailabilityChangedEventArgs(lstChangedServices));
            }
		}
    }

    /// <summary>
    /// Relays both the servers' own change events and notifier hints as
    /// ServerAvailabilityChangedEventArgs naming one server.
    /// </summary>
    public class ServiceMonitor
    {
        public event EventHandler<ServerAvailabilityChangedEventArgs> AvailabilityChanged;

        /// <summary>
        /// Servers in insertion order; addServer keeps at most one per ApiUrl.
        /// </summary>
        protected List<IServer> _lstServer;

        protected List<IServiceAvailabilityNotifier> _lstServiceAvailabilityNotifier;


        public ServiceMonitor()
        {
            _lstServer = new List<IServer>();
            _lstServiceAvailabilityNotifier = new List<IServiceAvailabilityNotifier>();
        }


        /// <summary>
        /// Virtual so a subclass can supply another IServer implementation.
        /// </summary>
        protected virtual IServer createServer(Uri pApiUrl, string pId, int pInterval)
        {
            return new Server(pApiUrl, pId, pInterval);
        }

        public IServer addServer(Uri pApiUrl, string pId, int pInterval)
        {
            IServer objServer;

            // A URL already monitored returns the existing server unchanged: pId and pInterval are
            // ignored and no new check is started.
            foreach (IServer item in _lstServer)
            {
                if (item.ApiUrl.Equals(pApiUrl))
                {
                    return item;
                }
            }

            objServer = createServer(pApiUrl, pId, pInterval);
            // Subscribes before the first check so that a change found by it is forwarded.
            objServer.AvailabilityChanged += new EventHandler<ServiceAvailabilityChangedEventArgs>(ServiceAvailabilityChangedEventHandler);
            _lstServer.Add(objServer);
            // Starts the first status request immediately rather than waiting for a timer tick.
            objServer.checkAvailabilityAsync();

            return objServer;
        }

        public void remove(IServer pServer)
        {
            if (_lstServer.Contains(pServer))
            {
                // Stops the server's polling before dropping it. A delegate built from the same
                // method compares equal, so the -= below detaches the handler added in addServer.
                pServer.Stop();
                _lstServer.Remove(pServer);
                pServer.AvailabilityChanged -= new EventHandler<ServiceAvailabilityChangedEventArgs>(ServiceAvailabilityChangedEventHandler);
            }
        }


        /// <summary>
        /// The notifier's notifyServiceStatus hints are handled by notifyServiceStatusEventHandler.
        /// </summary>
        public void registerNotifier(IServiceAvailabilityNotifier pServiceAvailabilityNotifier)
        {
            pServiceAvailabilityNotifier.notifyServiceStatus += new EventHandler<ServiceAvailabilityNotifierEventArgs>(notifyServiceStatusEventHandler);
            _lstServiceAvailabilityNotifier.Add(pServiceAvailabilityNotifier);
        }

        public void unRegisterNotifier(IServiceAvailabilityNotifier pServiceAvailabilityNotifier)
        {
            pServiceAvailabilityNotifier.notifyServiceStatus -= new EventHandler<ServiceAvailabilityNotifierEventArgs>(notifyServiceStatusEventHandler);
            if (_lstServiceAvailabilityNotifier.Contains(pServiceAvailabilityNotifier))
            {
                _lstServiceAvailabilityNotifier.Remove(pServiceAvailabilityNotifier);
            }

        }

        public AvailabilityStatus getStatus(IServer pServer, Service pService)
        {
            return pServer.getStatus(pService);
        }

        /// <summary>
        /// Repackages a server's service-level event as a server-level one; sender is the Server
        /// that raised it.
        /// </summary>
        protected void ServiceAvailabilityChangedEventHandler(object sender, ServiceAvailabilityChangedEventArgs e)
        {
            if (AvailabilityChanged != null)
            {
                AvailabilityChanged(this, new ServerAvailabilityChangedEventArgs(sender as IServer));
            }
        }

        //checkt als de status van een server of service veranderd is.
        protected void notifyServiceStatusEventHandler(object sender, ServiceAvailabilityNotifierEventArgs args)
        {
            // When called off the main thread, the handler re-queues itself on the main switcher
            // and returns, so the cache updates and events below run on that thread.
            TypeSafeAsyncThreadSwitcher<Object, ServiceAvailabilityNotifierEventArgs> switcher =
                        new TypeSafeAsyncThreadSwitcher<Object, ServiceAvailabilityNotifierEventArgs>(ThreadSwitcherFactory.MainSwitcher);

            if (switcher.SwitchRequired)
            {
                switcher.runAsync(this.notifyServiceStatusEventHandler, sender, args);
                return;
            }

            //update status in cache and on timer
            IServer objServer = args.Server;
            if (objServer != null)
            {
                bool bolChanged = false;
                // For an All hint, the change test asks whether any concrete service differs from
                // the hinted status; e.g. an All/Unknown hint while everything is Available counts
                // as a change.
                if (args.Service == Service.All)
                {
                    foreach (Service objService in Enum.GetValues(typeof(Service)))
                    {
                        if (objService != Service.All && objServer.getStatus(objService) != args.AvailabilityStatus)
                        {
                            bolChanged = true;
                            break;
                        }
                    }
                }
                else if (getStatus(args.Server, args.Service) != args.AvailabilityStatus)
                {
                    bolChanged = true;
                }
                if (bolChanged)
                {
                    // For All, updateCache writes the status to every cached service.
                    objServer.updateCache(args.Service, args.AvailabilityStatus);
                    if (AvailabilityChanged != null)
                    {
                        AvailabilityChanged(this, new ServerAvailabilityChangedEventArgs(args.Server));
                    }

                    // An All hint triggers an immediate full status request; a single-service hint
                    // only ensures the polling timer runs, so a later tick confirms it.
                    if (args.Service == Service.All)
                    {
                        objServer.checkAvailabilityAsync();
                    }
                    else
                    {
                        objServer.startTimer();
                    }
                }
            }

            

        }

    }
}
