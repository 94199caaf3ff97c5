/*
 * Holds what one sync run needs: location and software version, local and remote paths, the tunnel
 * host, port, certificate and proxy, the account, token, sync paths and ignore paths, and the
 * direction and type of sync. fetchAsync pairs with the fetchCompleted event, whose completeDel
 * handler gets no arguments, so results are read from these properties.
 */
using System.Net;
using Client.Workspace;
using SyncLib.Client.Replica;
using SyncLib.Client.Syncing;
using SyncLib.DB.Models;

namespace BelnoZo.Business.Syncing
{
    public interface ISyncInfo
    {
        event completeDel fetchCompleted;

        System.Guid LocationID { get; }

        System.Version SoftwareVersion { get; }

        string Name { get; }

        bool SyncRequired { get; }

        bool SyncAllowed { get; }

        string ArchiveDir { get; }

        string HomeDir { get; }

        string LocalHostname { get; }

        string LocalFolder { get; }

        string LocalRootAlias { get; }

        string STunnelHostname { get; }

        int STunnelPort { get; }

        string RemoteAccount { get; }

        string STunnelCert { get; }

        string STunnelCertPwd { get; }

        string RemotePath { get; }

        string SyncToken { get; }

        string[] SyncPaths { get; }

        string[] IgnorePaths { get; }

        /// <summary>
        /// Direction comes from SyncLib.DB, while SyncType below comes from the Sync namespace.
        /// </summary>
        SyncLib.DB.SyncDirection SyncDirection { get; }

        Sync.SyncType SyncType { get; }

        string LogDir { get; }

        /// <summary>
        /// The proxy for the tunnel connection, as a System.Net.WebProxy.
        /// </summary>
        WebProxy STunnelProxy { get; }

        bool STunnelSNI { get; }

        bool FastCheck { get; }

        void fetchAsync();

        #region Implemented in interface for the first time.

        string SynchronizerRemoteHostname { get; }

        string RootAlias { get; }

        IClientLocalReplica LocalSyncReplica { get; }

        Workspace Ws { get; }

        /// <summary>
        /// Information needed when synchronizing verification events
        /// </summary>
        void SetVerificationSyncInfo(Sync.SyncType pSyncType, System.Collections.Generic.List<Event> pEvents);

        ISyncAuthentication Authenticator { get; }
        #endregion
    }
}
