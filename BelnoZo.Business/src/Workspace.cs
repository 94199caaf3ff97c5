using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Client.Vault;
using DaldeNor;
using Sync;
using Utilities;
using LogCode = ErrorHandling.LogCode;

namespace BelnoZo.Business
{
    public class Workspace : Utilities.Business
    {
        #region Private Fields

        private string _strQuarantinePath;
        private bool _autoReConnect;
        String _sOwnerEmail = string.Empty;
        private TimeSpan _tspTimeLeft = new TimeSpan(0);
        private byte _bytProgress = 101;
        private WorkspaceConnectState _connectStatus = WorkspaceConnectState.Disconnected;
        private SyncState _syncStatus = SyncState.WaitingForServer;
        private bool _bSendingSyncRequest;
        private int _intSyncErrorCount;
        private string _strCloudStorageRegKey;
        private DriveState _status;
        #endregion

        protected static Logging.ILog log = Logging.LogManager.GetClassLogger(typeof(Workspace));

        #region Constructors

        public Workspace(Dictionary<string, string> dictData)
            : base(dictData)
        {
            _autoReConnect = AutoConnect;
            FastCheck = true;
        }

        #endregion

        private IAccountFactory AccountFactory
        {
            get { return BelnoZo.Business.AccountFactory.getInstance(); }
        }

        private IPermissionFactory UserFactory
        {
            get { return PermissionFactory.getInstance(); }
        }

        private IWorkspaceFactory WorkspaceFactory
        {
            get { return BelnoZo.Business.WorkspaceFactory.getInstance(); }
        }

        /// <summary>
        /// AutoConnect will make the client try to re-connect when sync or network-connection has been dropped.
        /// </summary>
        public bool AutoConnect
        {
            get
            {
                string s = Data["AutoConnect"];
                if (string.IsNullOrEmpty(s)) { s = bool.TrueString; Data["AutoConnect"] = s; }
                return bool.Parse(s);
            }
            set { Data["AutoConnect"] = value.ToString(); }
        }

        public bool Email2FolderOnlyAllowTeamMembers
        {
            get { return bool.Parse(Data["Email2FolderOnlyAllowTeamMembers"]); }
            set { Data["Email2FolderOnlyAllowTeamMembers"] = value.ToString(); }
        }

        /// <summary>
        /// If true, it's safe to index the workspace, otherwise we risk reading file-streams
        /// exclusively.
        /// </summary>
        public bool Indexed
        {
            get
            {
                if (string.IsNullOrEmpty(Data["Indexed"]))
                {
                    Indexed = true;
                }

                return bool.Parse(Data["Indexed"]);
            }

            set
            {
                Data["Indexed"] = value.ToString();
            }
        }

        public string Label
        {
            get { return Data["Label"].ToString(); }
            set
            {
                var oldLabel = Data["Label"].ToString();
                if (!string.IsNullOrEmpty(value)
                    && !oldLabel.Equals(value))
                {
                    Data["Label"] = value;
                    this.WorkspaceFactory.onWorkspaceLabelChanged(oldLabel, value, this.Name);
                }
            }
        }

        public string Name
        {
            get { return Data["Name"].ToString(); }
            set { Data["Name"] = value; }
        }

        /// <summary>Added from its callers (UpgradeWorkspacePipeTask, 068): personal or team workspace, stored under
        /// Type (a personal one when not stored).</summary>
        public WorkspaceType Type
        {
            get { return Data.TryGetValue("Type", out string v) && Enum.TryParse(v, out WorkspaceType t) ? t : WorkspaceType.PersonalFileserver; }
            set { Data["Type"] = value.ToString(); }
        }

        public string WebDAVUrl
        {
            get
            {
                try
                {
                    return Data["WebdavUrl"].ToString();
                }
                catch
                {
                    var settingsUrl = Settings.WebDAVUrl;
                    while (settingsUrl.EndsWith("/") && settingsUrl.Length > 1)
                    {
                        settingsUrl = settingsUrl.Substring(0, settingsUrl.Length - 1);
                    }
                    return string.Format("{0}/{1}", settingsUrl, Label);
                }
            }
            set { Data["WebdavUrl"] = value; }
        }

        /// <summary>
        /// This field determines when the client last updated the workspace based on a replica-info from the master
        /// client (also referred to as "the master").
        /// </summary>
        public DateTime LastUpdateDstamp
        {
            get
            {
                var date = Data["LastUpdateDstamp"];
                var d = DateTime.Now;
                if (!string.IsNullOrWhiteSpace(date))
                {
                    try
                    {
                        d = UnixTimeStamp.UnixTimeToDateTime(double.Parse(date));
                    }
                    catch
                    {
                        log.Error("Failed to convert " + date + " to a double, using DateTime.Now");
                    }
                }
                return d;
            }
            set
            {
                Data["LastUpdateDstamp"] = UnixTimeStamp.DateTimeToUnixTime(value).ToString();
            }
        }

        /// <summary>
        /// ID of the local replica on which this workspace is placed
        /// </summary>
        public Guid LocalReplicaID
        {
            get
            {
                try
                {
                    return new Guid(Data["LocalReplicaID"].ToString());
                }
                catch
                {
                    return Guid.Empty;
                }
            }
            set
            {
                Data["LocalReplicaID"] = value.ToString();
            }
        }

        public Guid SynchronizerID
        {
            get
            {
                var strId = Data["SynchronizerID"].ToString();
                if (!string.IsNullOrEmpty(strId))
                {
                    return new Guid(strId);
                }
                else
                {
                    return Guid.Empty;
                }
            }
            set { Data["SynchronizerID"] = value.ToString(); }
        }

        /// <summary>
        /// If we have just reconnected we should sync the entire workspace at some
        /// point in time. This variable tells us when or if that hasn't been done.
        /// </summary>
        public FullSyncState FullSyncStatus
        {
            get
            {
                try
                {
                    return (FullSyncState)Enum.Parse(typeof(FullSyncState), Data["FullSyncStatus"]);
                }
                catch (Exception ex)
                {
                    DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(LogCode.EXCEPTION_HANDLED, "Fetching the fullSyncStatus of a workspace ["+Label+"] failed. This error was ignored, and fullsyncstatus.required was returned.", ex);
                    return FullSyncState.Required;
                }
            }
            set 
            { 
                Data["FullSyncStatus"] = value.ToString();
                this.WorkspaceFactory.onObjectUpdated(this);
            }
        }

        /// <summary>
        /// Timestamp of when the workspace last managed to complete a sync with the sync-server.
        /// </summary>
        public DateTime LastSyncDstamp
        {
            get
            {
                var date = Data["LastSyncDstamp"];
                var d = DateTime.Now;
                if (!string.IsNullOrWhiteSpace(date))
                {
                    try
                    {
                        d = UnixTimeStamp.UnixTimeToDateTime(double.Parse(date));
                    }
                    catch
                    {
                        log.Error("Failed to convert " + date + " to a double, using DateTime.Now");
                    }
                }
                return d;
            }
            set
            {
                Data["LastSyncDstamp"] = UnixTimeStamp.DateTimeToUnixTime(value).ToString();
            }
        }

        public DateTime LastFullSyncDstamp
        {
            get
            {
                var date = Data["LastFullSyncDstamp"];
                var d = DateTime.Now;
                if (!string.IsNullOrWhiteSpace(date))
                {
                    try
                    {
                        d = UnixTimeStamp.UnixTimeToDateTime(double.Parse(date));
                    }
                    catch
                    {
                        log.Error("Failed to convert " + date + " to a double, using DateTime.Now");
                    }
                }
                return d;
            }
            set
            {
                Data["LastFullSyncDstamp"] = UnixTimeStamp.DateTimeToUnixTime(value).ToString();
            }
        }

        /// <summary>
        /// URL to the Cloud Storage API
        /// </summary>
        public string StorageApiUrl
        {
            get { return Data["StorageApiUrl"].ToString(); }
            set { Data["StorageApiUrl"] = value; }
        }

        public string QuarantineDir
        {
            get
            {
                try
                {
                    if (string.IsNullOrEmpty(_strQuarantinePath))
                    {
                        string quarantineRootDir = LocalReplicaFactory.getInstance().getByWorkspace(this).CurrentPath;
                        if (!quarantineRootDir.EndsWith("\\") && !quarantineRootDir.EndsWith("/"))
                        {
                            quarantineRootDir += Path.DirectorySeparatorChar;
                        }
                        _strQuarantinePath = string.Format("{0}Quarantined Items", quarantineRootDir);
                    }

                    if (!Directory.Exists(_strQuarantinePath)) Directory.CreateDirectory(_strQuarantinePath);
                }
                catch (Exception ex)
                {
                    DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(LogCode.EXCEPTION_HANDLED, "Failed to create Virus Quarantine folder", ex);
                }
                return _strQuarantinePath;
            }            
        }
        public Client.Vault.DriveState Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    this.WorkspaceFactory.onObjectUpdated(this);
                    this.WorkspaceFactory.onInitializedUpdated(this);
                }
            }
        }
        /// <summary>
        /// The estimated time left until the sync engine has finished syncing.
        /// </summary>
        public TimeSpan TimeLeft
        {
            get
            {
                return _tspTimeLeft;
            }
            set
            {
                if (!_tspTimeLeft.Equals(value))
                {
                    _tspTimeLeft = value;
                    OnPropertyChanged(() => TimeLeft);
                }
            }
        }
        /// <summary>
        /// The sync progress in the range 0-100.
        /// This is only useful in an algorithm where only data is uploaded and downloaded.
        /// Since Unison is latency based, this means that depending on how many files and
        /// how fast network access, the progress will pogress faster or slower.
        /// In a worst-case scenario, users with many files and high latency will be
        /// not notice any changes in the progress for extended amounts of time.
        /// </summary>
        /// <returns>Progress in the range 0-100.</returns>
        public byte Progress
        {
            get
            {
                return _bytProgress;
            }
            set
            {
                if (_bytProgress != value)
                {
                    _bytProgress = value;
                    OnPropertyChanged(() => Progress);
                }
            }
        }
        public int SyncErrorCount
        {
            get
            {
                return _intSyncErrorCount;
            }
            set
            {
                _intSyncErrorCount = value;
            }
        }
        public WorkspaceConnectState ConnectStatus
        {
            get { return _connectStatus; }
            set
            {
                _connectStatus = value;
                this.WorkspaceFactory.onObjectUpdated(this);
            }
        }
        public bool FastCheck { get; set; }
        public bool SendingSyncRequest
        {
            get { return _bSendingSyncRequest; }
            set { _bSendingSyncRequest = value; }
        }
        public SyncState SyncStatus
        {
            get { return _syncStatus; }
            set
            {
                if (_syncStatus != value)
                {
                    log.Info(string.Format("Workspace <{0}> SyncState changed: {1} ==> {2}", this.Label, this._syncStatus, value));
                    this._syncStatus = value;
                    this.WorkspaceFactory.onObjectUpdated(this);
                }
            }
        }

        public bool AutoReConnect
        {
            get { return _autoReConnect; }
            set
            {
                _autoReConnect = value;
                this.WorkspaceFactory.onObjectUpdated(this);
            }
        }

        public string CloudStorageRegKey
        {
            get { return _strCloudStorageRegKey; }
            set { _strCloudStorageRegKey = value; }
        }
        /// <summary>
        /// Call this if we only want to update the workspace based on what the cloud said about it.
        /// It will only update values that we're interested in from the master. What we don't want to
        /// update is variables that are unique to each client.
        /// </summary>
        public void UpdateFromXml(XmlNode xmlWorkspaceNode, string strWorkspaceName, LocalReplica myLocalReplica)
        {
            #region Fill in workspace ..

            Name = strWorkspaceName;
            Label = xmlWorkspaceNode.SelectSingleNode("Label").InnerText;
            AutoConnect = true;
            StorageApiUrl = xmlWorkspaceNode.SelectSingleNode("StorageApiUrl").InnerText;
            try
            {
                WebDAVUrl = xmlWorkspaceNode.SelectSingleNode("WebDAVUrl").InnerText;
            }
            catch
            { } // don't throw on error
            try
            {
                Email2FolderOnlyAllowTeamMembers = bool.Parse(xmlWorkspaceNode.SelectSingleNode("OpenEmail2Folder").InnerText);
            }
            catch (Exception)
            {
                Email2FolderOnlyAllowTeamMembers = false;
            }

            LastUpdateDstamp = DateTime.Now;
            if (myLocalReplica != null)
            {
                LocalReplicaID = myLocalReplica.ID;
            }

            # endregion

            xmlWorkspaceNode.SelectSingleNode("Users");
            this.WorkspaceFactory.Update(this);
        }

        public override string ToString()
        {
            return Label;
        }

        // Added: what the presentation's screens (068 access settings, rename, upgrade, widget, Kerberos logon) read.
        public bool Initialized => Status == Client.Vault.DriveState.Initialized;
        /// <summary>The logged-on account holding the highest permissions on this workspace; else the stored owner.</summary>
        public string OwnerEmail => BelnoZo.Business.AccountFactory.getInstance().getLoggedOnWithHighestPermissionsForWorkspace(this)?.Email ?? _sOwnerEmail;
        public bool OwnerLoggedOn => BelnoZo.Business.AccountFactory.getInstance().getLoggedOnWithHighestPermissionsForWorkspace(this) != null;
    }
}
