/*
 * Presents a WebDAV share as a virtual drive mounted at a local mount point. open first checks the
 * mount point and, if it is malformed or already in use, switches to the first unused drive. It
 * then calls Utilities.WebDAV.connect with DataLocation as the share and any stored network
 * credentials. close disconnects, and retries with the third argument set to true if the first
 * attempt throws. The encryption, key, lock, read-only and icon properties are fixed: their
 * getters return constants and their setters discard the value. create, destroy and
 * dataLocationExists simply report true.
 */
using ErrorHandling;
using DaldeNor;
using System;
using System.IO;
using System.Net;
using Utilities;

namespace BelnoZo.Business.VirtualDrive.WebDAV
{
    public class vDrive : IvDrive
    {
        private string _strMountPoint = null;
        private string _strLabel = null;
        private NetworkCredential _objCred = null;
        private readonly IO.Filesystem.IFilesystem filesystem;

        #region IvDrive Members

        public long Size
        {
            get
            {
                // Builds a rootless path with the mount point as both arguments and reads that
                // directory's size through the injected filesystem, so MountPoint must be set
                // before this is read.
                return filesystem.GetDirectorySize(IO.Path.GlobalPathFactory.GetRootless().CreateFromAbsolutePath(_strMountPoint, _strMountPoint));
            }
        }


        public bool Locked
        {
            get { return false; }
        }

        public bool Corrupted
        {
            get { return false; }
        }

        public bool Mounted
        {
            get
            {
                return Utilities.Drive.IsMounted(DataLocation, MountPoint);
            }
        }
        public vDriveType vDriveType
        {
            get { return vDriveType.WebDAV; }
        }

        public string MountPoint
        {
            get
            {
                return _strMountPoint;
            }
            set
            {
                _strMountPoint = value;
            }
        }
        public string DataLocation
        {
            get;
            set;
        }

        public string Label
        {
            get
            {
                return _strLabel;
            }
            set
            {
                _strLabel = value;
            }
        }

        public string Key
        {
            get
            {
                return null;
            }
            set { }
        }

        public bool Encrypted
        {
            get
            {
                return false;
            }
            set { }
        }

        public bool ReadOnly
        {
            get
            {
                return false;
            }
            set { }
        }

        public string IconPath
        {
            get
            {
                return null;
            }
            set { }
        }
        public string Version { get; set; }

        /// <summary>
        /// Write-only. Only a NetworkCredential is kept; other ICredentials types are ignored and
        /// leave any earlier credential in place.
        /// </summary>
        public ICredentials Credentials
        {
            set
            {
                if (value != null && value is NetworkCredential)
                {
                    _objCred = value as NetworkCredential;
                }
            }
        }

        #endregion
        private readonly Logging.ILog log = Logging.LogManager.GetClassLogger(typeof(vDrive));
        public vDrive(IO.Filesystem.IFilesystem filesystem)
        {
            this.filesystem = filesystem;
        }
        public bool create()
        {
            return true;
        }

        /// <summary>
        /// Mounts the webdav[s] share as a local mountpoint (drive)
        /// </summary>
        /// <returns>true if success, false if fail</returns>
        public bool open()
        {
            #region Change Mountpoint if is Invalid
            try
            {
                // Example: if MountPoint names a drive that already exists and firstUnusedDrive
                // returns a free one, MountPoint is overwritten with it, and later calls such as
                // close use the new value.
                if (!Utilities.Drive.ValidFormat(MountPoint) || Utilities.Drive.Exists(MountPoint))
                {
                    log.Debug(string.Format("The path {0} is invalid!", MountPoint));
                    log.Debug("The next unused drive will be used.");
                    string strNextUnusedDriveLetter = Utilities.Drive.firstUnusedDrive();

                    // When no drive is free, open ends with false before any connect attempt.
                    if (string.IsNullOrEmpty(strNextUnusedDriveLetter))
                    {
                        log.Debug("There are no more Drives available. All drives are in use.");
                        return false;
                    }

                    MountPoint = strNextUnusedDriveLetter;
                    log.Debug(string.Format("Your workspace will be mounted to {0}.", MountPoint));
                }
            }
            catch (Exception e)
            {
                // A failure in the check is only logged; the mount is still attempted with the
                // unchanged MountPoint.
                log.Error("Failed to check mountpoint: just try it..");
                log.Error(e.Message);
                log.Info(e.StackTrace);
            }
            #endregion
            try
            {
                // Without stored credentials, a null user name and password are passed to connect.
                string username = null;
                string password = null;
                if (_objCred != null)
                {
                    username = _objCred.UserName;
                    password = _objCred.Password;
                }
                Utilities.WebDAV.connect(DataLocation, MountPoint, false, username, password);
                return true;
            }
            catch (Exception e)
            {
                // The report message appends Utilities.WebDAV.getInfo() to the exception text, and
                // open returns false instead of throwing.
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.WV_MountFailed, "Failed to mount WebDAV" + Environment.NewLine + e.Message + Environment.NewLine + Utilities.WebDAV.getInfo(), e);
                return false;
            }
        }


        public bool close()
        {
            try
            {
                // The first attempt passes false as the third argument. Only if it throws is the
                // call repeated with true, and only a failure of that second call is reported and
                // returns false.
                Utilities.WebDAV.disconnect(DataLocation, MountPoint, false);
                return true;
            }
            catch (Exception)
            {
                try
                {
                    Utilities.WebDAV.disconnect(DataLocation, MountPoint, true);
                    return true;
                }
                catch (Exception e2)
                {
                    DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.WV_UnmountFailed, "Failed to disconnect WebDAV", e2);
                    return false;
                }
            }
        }

        public bool destroy()
        {
            return true;
        }

        public bool dataLocationExists()
        {
            return true;
        }
    }
}
