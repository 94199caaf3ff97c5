using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using BelnoZo.Business.VirtualDrive;
using BelnoZo.Business.VirtualDrive.SparseForMac;
using Client.Workspace.Enums;
using Logging;

namespace BelnoZo.Business
{
    /// <summary>
    /// Written from its callers (LocalReplicaFactory, WorkspaceFactory, ReplicaManager, 068 WorkspaceTask): the local
    /// copy of a workspace, a row of the LocalReplica table, and the virtual drive (vDriveFactory) that holds its
    /// files: a plain folder, an encrypted container or a sparse image, opened at CurrentPath. The key and the
    /// credentials are held in memory only.
    /// </summary>
    public class LocalReplica : global::Utilities.Business
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(LocalReplica));
        private IvDrive _drive;

        public delegate void CloseDidFinishEventHandler(LocalReplica sender, bool success);
        public event CloseDidFinishEventHandler CloseDidFinish;

        public LocalReplica(Dictionary<string, string> pData) : base(pData)
        {
        }

        private string get(string pKey) => Data.TryGetValue(pKey, out string v) && !string.IsNullOrEmpty(v) ? v : null;

        /// <summary>Where the workspace's files are reached (the mount point of the drive).</summary>
        public string CurrentPath { get => get("CurrentPath"); set => Data["CurrentPath"] = value; }
        public string PreferredPath { get => get("PreferredPath"); set => Data["PreferredPath"] = value; }
        /// <summary>Where the drive keeps its data (the container file or the folder).</summary>
        public string DataLocation { get => get("DataPath"); set => Data["DataPath"] = value; }
        public string Version { get => get("Version"); set => Data["Version"] = value; }

        public VirtualDriveImportOptions Type
        {
            get => Enum.TryParse(get("Type"), true, out VirtualDriveImportOptions t) ? t : VirtualDriveImportOptions.Unknown;
            set => Data["Type"] = value.ToString();
        }

        /// <summary>Minutes between automatic syncs.</summary>
        public int AutoSyncInterval
        {
            get => int.TryParse(get("AutoSyncInterval"), out int i) ? i : Settings.DefaultAutoSyncInterval;
            set => Data["AutoSyncInterval"] = value.ToString();
        }

        /// <summary>Seconds a file system change waits before it is synced.</summary>
        public int FileSystemSyncDelay
        {
            get => int.TryParse(get("FileSystemSyncDelay"), out int i) ? i : 3;
            set => Data["FileSystemSyncDelay"] = value.ToString();
        }

        public string Key { get; set; }
        public ICredentials Credentials { get; set; }

        /// <summary>The workspace is reached on the server itself (a web drive): no local copy is synced.</summary>
        public bool DirectServerLink => Type == VirtualDriveImportOptions.WebDAV;

        /// <summary>True while the drive is open at CurrentPath.</summary>
        public bool Mounted { get; private set; }

        private IvDrive Drive
        {
            get
            {
                if (_drive == null)
                    _drive = vDriveFactory.create(Type, LocalReplicaFactory.FileSystem);
                _drive.Key = Key;
                _drive.Label = _drive.Label ?? WorkspaceFactory.getInstance().getByLocalReplica(this)?.Label; // drives are made and opened by their workspace's label
                _drive.DataLocation = DataLocation;
                _drive.MountPoint = string.IsNullOrEmpty(CurrentPath) ? PreferredPath : CurrentPath;
                if (_drive is VirtualDrive.WebDAV.vDrive web && Credentials != null)
                    web.Credentials = Credentials;
                return _drive;
            }
        }

        /// <summary>Makes the drive's data (container or folder) at DataLocation.</summary>
        public bool Create()
        {
            _drive = null;
            return Drive.create();
        }

        /// <summary>Checks that the drive can be opened: its data exists.</summary>
        public bool prepareOpen()
        {
            _drive = null;
            return Drive.dataLocationExists();
        }

        /// <summary>Opens the drive (slow for containers; callers run it on a worker).</summary>
        public bool Open()
        {
            bool ok = Drive.open();
            if (!ok)
                log.Error("Failed to open the drive of local replica " + ID);
            return ok;
        }

        /// <summary>After Open: records where the drive was opened and that it is mounted.</summary>
        public void continueOpen()
        {
            if (!string.IsNullOrEmpty(Drive.MountPoint))
                CurrentPath = Drive.MountPoint;
            Mounted = true;
            LocalReplicaFactory.getInstance().UpdateSingle(this);
        }

        public bool Close()
        {
            bool ok = _drive == null || _drive.close();
            if (ok)
                Mounted = false;
            return ok;
        }

        /// <summary>Closes on a worker and raises CloseDidFinish with the outcome.</summary>
        public void CloseAsync()
        {
            Task.Run(() =>
            {
                bool ok;
                try { ok = Close(); }
                catch (Exception ex) { log.Error("Closing local replica " + ID + " failed", ex); ok = false; }
                CloseDidFinish?.Invoke(this, ok);
            });
        }

        /// <summary>Closes the drive and removes its data.</summary>
        public bool Destroy()
        {
            if (string.IsNullOrEmpty(DataLocation))
                return true;
            Close();
            bool ok = Drive.destroy();
            Mounted = false;
            return ok;
        }

        public bool IsResizable(Workspace pWorkspace) => Drive is ICompactableVdrive;

        public bool IsCompactable(Workspace pWorkspace) => Drive is ICompactableVdrive;

        public void Resize(Workspace pWorkspace, int pSizeInGB)
        {
            if (!(Drive is ICompactableVdrive drive))
                throw new NotSupportedException("The drive of workspace " + pWorkspace.Label + " can't be resized");
            drive.Resize(pSizeInGB);
        }

        public void Compact(Workspace pWorkspace)
        {
            if (!(Drive is ICompactableVdrive drive))
                throw new NotSupportedException("The drive of workspace " + pWorkspace.Label + " can't be compacted");
            drive.Compact();
        }
    }
}
