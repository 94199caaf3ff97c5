using System;
using System.Collections.Generic;
using ClientAPI.Response.Object;

namespace ClientAPI.Client
{
    /// <summary>
    /// The facade ClientApi offers over the sub-APIs (written from ClientApi, which implements it, and ApiPoller,
    /// which holds it).
    /// </summary>
    public interface IClientApi
    {
        Account.AccountInfo GetAccountInfo(string token, bool getExtendedInfo, string certKey = null);
        List<Fileserver> GetFileservers(string pToken);
        bool GetLocationSubscribeSettings(string token, Guid locationID, out Syncing.Enums.SyncProblemNotification notificationType);
        List<Response.Object.Permission> GetPermissions(string token, string email, string workspaceName, string path = null);
        Dictionary<string, string> GetSettings();
        bool SetLocationSubscribeSettings(string token, Guid locationID, Syncing.Enums.SyncProblemNotification notificationType);
        string Logon(string email, string password);
        void Log(string locationID, string message, string description, int code, string version, string operatingSystem);
    }
}
