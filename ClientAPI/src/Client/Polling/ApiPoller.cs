/*
 * Polls the server on a timer for pending pipe messages and raises one typed event for each
 * message it receives. Start arms a System.Timers.Timer whose Elapsed handler calls Poll. Poll
 * asks the account provider for the logged-on accounts and sends one poll request per account
 * token, along with the location id and client version. It hands any returned messages to the
 * dispatcher, which switches on each message's Task. SetAccountsInfoProvider must be called before
 * Poll runs, whether Poll is called directly or by the timer.
 */
namespace ClientAPI.Client.Polling
{
    using System.Collections.Generic;
    using System.Timers;
    using Logging;
    using Request;
    using Response;
    using Response.Pipe;
    using Client.Providers;
    using System;
    using EventArgs = System.EventArgs;

    /// <summary>
    /// Combines the three event groups with the calls that drive polling, so a single object both
    /// raises and schedules the events.
    /// </summary>
    public interface IApiPoller : IApiWorkspacePoller, IApiAccountPoller, ISettingsPoller
    {
        void SetAccountsInfoProvider(IAccountInfoProvider accountsInfoProvider);

        void Poll();

        void Start();

        void Stop();
    }

    public interface IApiWorkspacePoller
    {
        event EventHandler<PipeMessageEventArgs<DeleteLocalWorkspace>> WorkspaceDeleted;

        event EventHandler<PipeMessageEventArgs<NewWorkspace>> WorkspaceCreated;

        event EventHandler<PipeMessageEventArgs<UpdateWorkspace>> WorkspaceUpdated;

        event EventHandler<PipeMessageEventArgs<UpdateUserList>> UserListUpdated;
    }

    public interface IApiAccountPoller
    {
        event EventHandler<PipeMessageEventArgs<UpdatePassword>> PasswordChanged;

        event EventHandler<PipeMessageEventArgs<StartAccountTrial>> TrialStarted;

        event EventHandler<PipeMessageEventArgs<EndAccountTrial>> TrialEnded;

        event EventHandler<PipeMessageEventArgs<AccountConfirmed>> AccountConfirmed;

        event EventHandler<PipeMessageEventArgs<UpdateAccountInfo>> AccountInfoUpdated;
    }

    public interface ISettingsPoller
    {
        event EventHandler<PipeMessageEventArgs<UpdateSettings>> SettingsUpdated;
    }

    public class ApiPoller : IApiPoller, IDisposable
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(ApiPoller));

        public event EventHandler<PipeMessageEventArgs<UpdatePassword>> PasswordChanged;
        public event EventHandler<PipeMessageEventArgs<StartAccountTrial>> TrialStarted;
        public event EventHandler<PipeMessageEventArgs<EndAccountTrial>> TrialEnded;
        public event EventHandler<PipeMessageEventArgs<AccountConfirmed>> AccountConfirmed;
        public event EventHandler<PipeMessageEventArgs<DeleteLocalWorkspace>> WorkspaceDeleted;
        public event EventHandler<PipeMessageEventArgs<NewWorkspace>> WorkspaceCreated;
        public event EventHandler<PipeMessageEventArgs<UpdateWorkspace>> WorkspaceUpdated;
        public event EventHandler<PipeMessageEventArgs<UpdateUserList>> UserListUpdated;
        public event EventHandler<PipeMessageEventArgs<UpdateSettings>> SettingsUpdated;
        public event EventHandler<PipeMessageEventArgs<UpdateAccountInfo>> AccountInfoUpdated;

        private bool disposed;
        private IClientApi api;
        private IAccountInfoProvider accountsInfoProvider;
        /// <summary>
        /// Created with the poller and reused by every Start; Dispose sets it to null, so Start and
        /// Stop work only on a poller that has not been disposed.
        /// </summary>
        private Timer timer = new Timer();
        
        private Guid locationId;
        private Version clientVersion;
        /// <summary>
        /// Converted to milliseconds each time the timer starts; Timer.Interval throws for values
        /// of zero or below.
        /// </summary>
        private double pollIntervalSeconds;

        public ApiPoller(IClientApi api, double pollIntervalSeconds, Guid locationId, Version clientVersion)
        {
            this.api = api;
            this.locationId = locationId;
            this.clientVersion = clientVersion;
            this.pollIntervalSeconds = pollIntervalSeconds;
        }

        /// <summary>
        /// Builds a poll request from the account's token, this poller's location id and its client
        /// version, sends it, and returns the parsed response directly. Because the method is
        /// virtual, a subclass can replace the network send.
        /// </summary>
        internal virtual ClientAPI.Response.Poll GetRequestFactory(AccountInfo account)
        {
            return new RequestFactory().Send<ClientAPI.Response.Poll>(new ClientAPI.Request.Poll(account.Token, locationId, clientVersion));
        }

        public void Poll()
        {
            // Throws rather than polling with no accounts, so the provider must be set before
            // Start or the first manual Poll.
            if (accountsInfoProvider == null)
            {
                throw new System.InvalidOperationException("Cannot send a poll msg when accountprovider is not set");
            }

            // Accounts are polled one after another, and each account's messages are dispatched,
            // with their handlers run, before the next account's request is sent. An empty account
            // list makes the whole poll do nothing.
            foreach (var account in accountsInfoProvider.GetLoggedOnAccountInfos())
            {
                ClientAPI.Response.Poll response = GetRequestFactory(account);
                // A response with a null message list is skipped; an empty list dispatches
                // nothing.
                if (response.Messages != null)
                {
                    DispatchPollMessages(response.Messages);
                }
            }
        }

        public void SetAccountsInfoProvider(IAccountInfoProvider accountsInfoProvider)
        {
            this.accountsInfoProvider = accountsInfoProvider;
        }

        /// <summary>
        /// Raises events in list order, one event per message, on whatever thread called Poll.
        /// </summary>
        private void DispatchPollMessages(List<IPipeMessage> messages)
        {
            foreach (IPipeMessage message in messages)
            {
                // Each message is cast with as to the type its Task names; if the object is not
                // that type, the event still fires but PipeMessage is null. A Task value outside
                // these cases is ignored without error.
                switch (message.Task)
                {
                    case ClientAPI.Response.Pipe.PipeMessageType.NewWorkspace:
                        WorkspaceCreated?.Invoke(this, new PipeMessageEventArgs<NewWorkspace>(message as NewWorkspace));
                        break;
                    case ClientAPI.Response.Pipe.PipeMessageType.UpdatePassword:
                        PasswordChanged?.Invoke(this, new PipeMessageEventArgs<UpdatePassword>(message as UpdatePassword));
                        break;
                    case ClientAPI.Response.Pipe.PipeMessageType.UpdateWorkspace:
                        WorkspaceUpdated?.Invoke(this, new PipeMessageEventArgs<UpdateWorkspace>(message as UpdateWorkspace));
                        break;
                    case ClientAPI.Response.Pipe.PipeMessageType.DeleteLocalWorkspace:
                        WorkspaceDeleted?.Invoke(this, new PipeMessageEventArgs<DeleteLocalWorkspace>(message as DeleteLocalWorkspace));
                        break;
                    case ClientAPI.Response.Pipe.PipeMessageType.StartAccountTrial:
                        TrialStarted?.Invoke(this, new PipeMessageEventArgs<StartAccountTrial>(message as StartAccountTrial));
                        break;
                    case ClientAPI.Response.Pipe.PipeMessageType.EndAccountTrial:
                        TrialEnded?.Invoke(this, new PipeMessageEventArgs<EndAccountTrial>(message as EndAccountTrial));
                        break;
                    case ClientAPI.Response.Pipe.PipeMessageType.AccountConfirmed:
                        AccountConfirmed?.Invoke(this, new PipeMessageEventArgs<AccountConfirmed>(message as AccountConfirmed));
                        break;
                    case ClientAPI.Response.Pipe.PipeMessageType.UpdateUserList:
                        UserListUpdated?.Invoke(this, new PipeMessageEventArgs<UpdateUserList>(message as UpdateUserList));
                        break;
                    // UpdateSettings has the same value as UpdateSetting, so this one case serves
                    // messages tagged with either name.
                    case ClientAPI.Response.Pipe.PipeMessageType.UpdateSetting:
                        SettingsUpdated?.Invoke(this, new PipeMessageEventArgs<UpdateSettings>(message as UpdateSettings));
                        break;
                    case ClientAPI.Response.Pipe.PipeMessageType.UpdateAccountInfo:
                        AccountInfoUpdated?.Invoke(this, new PipeMessageEventArgs<UpdateAccountInfo>(message as UpdateAccountInfo));
                        break;
                }
            }
        }

        public void Start()
        {
            StartTimer();
        }

        public void Stop()
        {
            StopTimer();
        }

        private void StartTimer()
        {
            // Stopping first lets a second Start restart the interval count. Removing the handler
            // before adding it keeps a repeated Start from subscribing OnPollIntervalExpired
            // twice, which would poll twice on each tick.
            timer.Stop();
            // For example, a pollIntervalSeconds of 30 gives an interval of 30000 milliseconds.
            timer.Interval = pollIntervalSeconds * 1000;
            timer.Elapsed -= OnPollIntervalExpired;
            timer.Elapsed += OnPollIntervalExpired;
            timer.Start();
        }

        private void StopTimer()
        {
            timer.Stop();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so Poll and every event
        /// handler it triggers run off the thread that called Start.
        /// </summary>
        void OnPollIntervalExpired(object o, EventArgs e)
        {
            Poll();
        }
        
        /// <summary>
        /// Passes false, so a finalized poller only sets the disposed flag and leaves the timer
        /// object untouched.
        /// </summary>
        ~ApiPoller()
        {
            Dispose(false);
        }

        /// <summary>
        /// The disposed flag makes later calls return at once. The timer is unhooked, stopped and
        /// disposed only when disposing is true, which is the Dispose() path.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                timer.Elapsed -= OnPollIntervalExpired;
                timer.Stop();
                timer.Dispose();
                timer = null;
            }

            disposed = true;
        }

        /// <summary>
        /// Finalization is suppressed because the timer has already been released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }


    /// <summary>
    /// Carries one pipe message to event handlers. PipeMessage is null when the dispatcher's
    /// as-cast did not match the message's Task.
    /// </summary>
    public class PipeMessageEventArgs<T> : EventArgs where T : IPipeMessage
    {
        public T PipeMessage { get; private set; }

        public PipeMessageEventArgs(T pipeMessage)
        {
            this.PipeMessage = pipeMessage;
        }
    }
}
