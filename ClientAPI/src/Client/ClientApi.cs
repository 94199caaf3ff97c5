/*
 * Gives callers one IClientApi object that forwards each account, workspace, settings, sync, logon
 * and dashboard-log call unchanged to a matching sub-API and returns that sub-API's result. The
 * sub-APIs are fixed at construction. The first constructor builds concrete ones from the
 * location, version, platform and brand values. The second constructor takes them as arguments,
 * except the dashboard-log API, which both constructors create themselves. The class holds no
 * state of its own besides these readonly references.
 */
using ClientAPI.Account;
using ClientAPI.DashboardLog;
using ClientAPI.Permission;
using ClientAPI.Request;
using ClientAPI.Response;
using ClientAPI.Response.Object;
using ClientAPI.Response.Pipe;
using ClientAPI.Settings;
using ClientAPI.Syncing;
using ClientAPI.Workspace;
using DaldeNor;
using System;
using System.Collections.Generic;
using Logging;
using ClientAPI.Logon;
using ClientAPI.Providers;
using ClientAPI.Client.Providers;

namespace ClientAPI.Client
{
    /// <summary>
    /// Facade that forwards each call to one of the sub-APIs.
    /// </summary>
    public class ClientApi : IClientApi
    {
        /// <summary>
        /// Stored by both constructors; the first constructor also hands it to the settings,
        /// workspace and sync APIs.
        /// </summary>
        private readonly ILog applicationLog;
        private readonly ISettingsApi settingsApi;
        private readonly IAccountApi accountApi;
        private readonly IWorkspaceApi workspaceApi;
        private readonly ISyncApi syncApi;
        private readonly ILogonApi logonApi;
        private readonly IDashboardLogsApi dashboardLogsApi;

        /// <param name="applicationLog">Where to log requests and responses</param>
        /// <param name="clientVersion">Current file day version e.g.`15.05.06.0846.447`</param>
        /// <param name="osPlatform">Current operation system</param>
        /// <param name="brand">Brand name</param>
        public ClientApi(Guid locationId, ILog applicationLog, Version clientVersion, OSPlatform osPlatform, string brand)
        {
            this.applicationLog = applicationLog;

            // Settings is the only sub-API given the platform and brand.
            settingsApi = new SettingsApi(applicationLog, osPlatform, brand);
            // The location id and client version reach only the account API; it gets no log.
            accountApi = new AccountApi(locationId, clientVersion);
            workspaceApi = new WorkspaceApi(applicationLog);
            syncApi = new SyncApi(applicationLog);
            // Logon uses an encryption provider bound to the OS credential.
            logonApi = new LogonApi(new ClientApiEncryptionProvider());
            // Built with no arguments.
            dashboardLogsApi = new DashboardLogsApi();
        }

        /// <summary>
        /// Constructor for injecting dependencies.
        /// </summary>
        /// <param name="locationId"></param>
        /// <param name="applicationLog"></param>
        /// <param name="clientVersion"></param>
        /// <param name="osPlatform"></param>
        /// <param name="brand"></param>
        /// <param name="settingsApi"></param>
        /// <param name="accountApi"></param>
        /// <param name="workspaceApi"></param>
        /// <param name="syncApi"></param>
        /// <param name="logonApi"></param>
        public ClientApi(Guid locationId, ILog applicationLog, Version clientVersion, OSPlatform osPlatform, 
            string brand, ISettingsApi settingsApi, IAccountApi accountApi, 
            IWorkspaceApi workspaceApi, ISyncApi syncApi, ILogonApi logonApi)
        {
            // This constructor trusts the injected objects as given and does not check them for
            // null.
            this.applicationLog = applicationLog;

            this.settingsApi = settingsApi;
            this.accountApi = accountApi;
            this.workspaceApi = workspaceApi;
            this.syncApi = syncApi;
            this.logonApi = logonApi;
            // Not injectable: callers of this constructor still get a new DashboardLogsApi, as
            // with the first constructor.
            dashboardLogsApi = new DashboardLogsApi();
        }

        #region API
        public Account.AccountInfo GetAccountInfo(string token, bool getExtendedInfo, string certKey = null)
        {
            // certKey defaults to null and is passed on as null when omitted.
            return accountApi.GetAccountInfo(token, getExtendedInfo, certKey);
        }
        
        public List<Fileserver> GetFileservers(string pToken)
        {
            return workspaceApi.GetFileservers(pToken);
        }

        /// <summary>
        /// The out value comes straight from SyncApi, which assigns it before checking the status.
        /// A false result therefore still comes with a value, the default one when the server sent
        /// none.
        /// </summary>
        public bool GetLocationSubscribeSettings(string token, Guid locationID, out Syncing.Enums.SyncProblemNotification notificationType)
        {
            return syncApi.GetLocationSubscribeSettings(token, locationID, out notificationType);
        }

        public List<Response.Object.Permission> GetPermissions(string token, string email, string workspaceName, string path = null)
        {
            // A null path is forwarded as null, leaving its meaning to the workspace API.
            return workspaceApi.GetPermissions(token, email, workspaceName, path);
        }

        public Dictionary<string, string> GetSettings()
        {
            return settingsApi.GetSettings();
        }

        public bool SetLocationSubscribeSettings(string token, Guid locationID, Syncing.Enums.SyncProblemNotification notificationType)
        {
            // True only when the server reports success; other statuses come back as false rather
            // than an exception.
            return syncApi.SetLocationSubscribeSettings(token, locationID, notificationType);
        }

        /// <summary>
        /// Returns whatever string the logon API gives back.
        /// </summary>
        public string Logon(string email, string password)
        {
            return logonApi.Logon(email, password);
        }

        public void Log(string locationID, string message, string description, int code, string version, string operatingSystem)
        {
            // Arguments pass through in the same order; nothing is returned, so the caller cannot
            // tell from this call whether logging succeeded.
            dashboardLogsApi.Log(locationID, message, description, code, version, operatingSystem);
        }
        #endregion
    }
}
