/*
 * Wraps a SolFS storage image file as a Windows drive letter, with the SolFS drivers checked and
 * initialized before any instance is made. MountPoint, DataLocation, Label and Key must be set
 * before create or open. create builds and encrypts a new image; open rebuilds the storage object
 * for an existing image, opens it read-write and sets the password. Both end in mount, which adds
 * the mounting point, marks its root delete-protected and writes the Explorer icon. close removes
 * the mounting points, closes the storage and deletes the icon registry entries. VolumeFunctions
 * only declares kernel32 DOS-device imports and their flags.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net;

using Microsoft.Win32;

using SolFSDrv;

using ErrorHandling;

using IO.Filesystem;
using IO.Path;
using Logging;
using DaldeNor;
using Utilities;

using BelnoZo.Branding;
using BelnoZo;


namespace BelnoZo.Business.VirtualDrive.SolFSV5
{
    public class vDrive: IvDrive
    {

        /// <summary>
        /// Runs once per process and initializes SolFS under the branded driver name only when both
        /// driver checks pass; without the drivers, the instance constructor reports and throws
        /// instead.
        /// </summary>
        static vDrive()
        {
            if(DriversInstalled)
            {
                SolFSStorage.Initialize(DriverBrandName); 
            }
        }

        /// <summary>
        /// Used only by mount, to mark the root of the mounted drive as delete-protected.
        /// </summary>
        readonly IFilesystem filesystem;

        /// <summary>
        /// A failure to set the registration key is reported but does not stop construction.
        /// bMountForAllUsers is kept for mount, where it picks the mounting-point flags.
        /// </summary>
        public vDrive(bool bMountForAllUsers, IFilesystem filesystem)
        {
            this.filesystem = filesystem;
            if(!DriversInstalled)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSNoDrivers, "No drivers found for SolFS. ==> incorrectly installed?", null);
                throw new Exception("No drivers found to use the SolFS encrypted drive.");
            }

            string strKey = "YOUR-SOLFS-REGISTRATION-KEY";
            try
            {
                SolFSStorage.SetRegistrationKey(strKey);
            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSRegistrationKey, "Unable to set SolFS registry key.", ex);
            }

            // This storage object has no image file. Corrupted and close can read it before create
            // or open replaces it with one bound to DataLocation.
            _objStorage = new SolFSDrv.SolFSStorage();
            _objStorage.DestroyOnProcessTerminated = true;
            _objStorage.CaseSensitive = true;
            _bMountForAllUsers = bMountForAllUsers;
        }

        /// <summary>
        /// The name is the branding handle plus a fixed suffix; for a handle "X" it is "X-solfs-5".
        /// The static constructor and both module-status queries use it.
        /// </summary>
        public static string DriverBrandName { get => BrandSettings.AppWndHandle + "-solfs-5"; }

        public vDriveType vDriveType { get => vDriveType.SolFSV5; }
        
        /// <summary>
        /// Sums file lengths by walking the mounted drive recursively, so the cost grows with the
        /// number of files. It is 0 when the mount point does not exist as a directory, including
        /// when MountPoint is null.
        /// </summary>
        public long Size
        {
            get
            {
                if (System.IO.Directory.Exists(_strMountPoint))
                {
                    return getDirectorySize(new DirectoryInfo(_strMountPoint));
                }
                else
                {
                    return 0;
                }
            }
        }
        public bool Locked { get => false; }
        /// <summary>
        /// If SolFS throws while being queried, the error is reported with the label and the drive
        /// counts as not corrupted.
        /// </summary>
        public bool Corrupted
        {
            get
            {
                try
                {
                    return _objStorage.IsCorrupted;
                }
                catch (Exception ex)
                {
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFS, string.Format("Unable to get SolFs.isCorrupted property of the {0} workspace." , Label), ex);
                    return false;
                }
            }
        }
        public bool Mounted { get => Drive.IsMounted(_strDataLocation, _strMountPoint); }


        /// <summary>
        /// Asks SolFS for the status of two modules and is true only when both report installed.
        /// The second query is skipped once the first says no.
        /// </summary>
        static bool DriversInstalled
        {
            get
            {
                bool blnDriversInstalled;
                uint uiLatestVersion;
                uint uiCurrentVersion;
                ModuleStatus objStatus;
                SolFSStorage.GetModuleStatus(DriverBrandName, 4, out blnDriversInstalled, out uiLatestVersion, out uiCurrentVersion, out objStatus);
                if (!blnDriversInstalled)
                {
                    return blnDriversInstalled;
                }
                SolFSStorage.GetModuleStatus(DriverBrandName, 2, out blnDriversInstalled, out uiLatestVersion, out uiCurrentVersion, out objStatus);
                return blnDriversInstalled;
            }
        }

        readonly ILog log = Logging.LogManager.GetClassLogger(typeof(vDrive));     // Logging mekanisme

        string _strMountPoint; 
        string _strDataLocation;
        string _strLabel;
        /// <summary>
        /// Serves as both the Blowfish key and the password in create, and as the password in open.
        /// </summary>
        string _strKey;
       
        bool _blnReadOnly;
        bool _blnEncrypted = true;


        SolFSStorage _objStorage;
        int _intInitializeRetrys = 0;


        /// <summary>
        /// The same page size is passed when create builds an image and when open reopens one.
        /// </summary>
        const int c_iPageSize = 32768;
        /// <summary>
        /// Flag values for AddMountingPoint in mount; _bMountForAllUsers decides which of the two
        /// is used.
        /// </summary>
        const uint c_uiMountFlagsAllUsers = 0x00010000;
        const uint c_uiMountFlagsLoggedUser = 0x10010000;
        readonly bool _bMountForAllUsers;

        #region IvDrive Members
        public string MountPoint
        {
            get { return _strMountPoint; }
            set { _strMountPoint = value; }
        }
        public string DataLocation
        {
            get { return _strDataLocation; }
            set { _strDataLocation = value; }
        }
        public string Label
        {
            get { return _strLabel; }
            set { _strLabel = value; }
        }
        public string Key
        {
            get { return _strKey; }
            set { _strKey = value; }
        }
        public bool ReadOnly
        {
            get { return _blnReadOnly; }
            set { _blnReadOnly = value; }
        }
        public bool Encrypted
        {
            get { return _blnEncrypted; }
            set { _blnEncrypted = value; }
        }

        public string IconPath { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// First character of MountPoint, for example "E" for "E:\". It names the per-drive
        /// registry subkey for the icon and throws if MountPoint is null or empty.
        /// </summary>
        private string DriveLetter { get => MountPoint.Substring(0, 1); }

        /// <summary>
        /// Whatever is assigned is discarded.
        /// </summary>
        public ICredentials Credentials { set { } }

        /// <summary>
        /// Ensures the image's parent folder exists, then replaces the storage object with a newly
        /// created image file. It sets Blowfish encryption and the password from Key, and returns
        /// mount's result. Exceptions from creation or from mount trigger the retry below.
        /// </summary>
        public bool create()
        {
            try
            {
                // For "C:\data\ws.img" the folder checked and created is "C:\data".
                var di_datalocation = System.IO.Directory.GetParent(_strDataLocation);
                if (!di_datalocation.Exists)
                    di_datalocation.Create();
            }
            catch (Exception e)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSCreate, string.Format("The parent directory for image {0} did not exist yet. We attempted to create it, but that failed!", DataLocation), e);
                return false;
            }
            try
            {
                // The old storage object is disposed before being replaced by one bound to the new
                // image file.
                _objStorage.Dispose();
                _objStorage = new SolFSStorage(DataLocation, true, c_iPageSize, true, true, Path.DirectorySeparatorChar, Label);
                _objStorage.DestroyOnProcessTerminated = true;
                _objStorage.CaseSensitive = true;
                _objStorage.SetEncryption(SolFSEncryption.solfsEncBlowfish, "", _strKey);
                _objStorage.SetPassword(_strKey);

                return mount();
            }
            catch (Exception e)
            {
                // Retries the whole create up to three times, 500 ms apart, using a counter that
                // is never reset, so after three failures in this instance's lifetime later calls
                // fail at once. The result of the retry is returned; failure is reported only
                // when no retry is left.
                if (_intInitializeRetrys < 3)
                {
                    _intInitializeRetrys++;
                    System.Threading.Thread.Sleep(500);         
                    return create();
                }
                Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSCreate, "Formatting Failed.", e);
                return false;
            }
        }
        /// <summary>
        /// For an existing image it decompresses the file if needed and discards the old storage
        /// object. A fresh one is configured and opened read-write, then the password is set. An
        /// open or password failure closes and returns false, so mount only runs once all earlier
        /// steps succeed. A missing image is created, which already mounts it. The recursive open
        /// then sees the file, closes that storage and reopens and mounts it again.
        /// </summary>
        public bool open()
        {
            log.Debug("VirtualDrive.SolFS: Opening Fileserver " + _strLabel + ".");
            try
            {
                if (File.Exists(_strDataLocation))
                {
                    try
                    {
                        // Reset SolFS compression
                        if (FileOperations.isCompressed(_strDataLocation))
                        {
                            log.Info(string.Format("The image file {0} was compressed: attempting to decompress it again!", _strDataLocation));
                            FileOperations.UnCompressFile(_strDataLocation);
                        }
                    }
                    catch (Exception ex)
                    {
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFS, "Failed to check whether the image file was corrupt or not, or failed to decompress it", ex);
                    }

                    try
                    {
                        // Closing first removes the mounting points and icon before the old object
                        // is disposed. Failures here are only logged at debug level.
                        if (_objStorage.Active)
                        {
                            close();
                        }
                        _objStorage.Dispose();
                    }
                    catch (Exception ex)
                    {
                        log.Debug(ex.Message);
                    }
                    
                    // A new object per open keeps earlier settings from carrying over. Properties
                    // are set before Open so they apply when the image is opened.
                    _objStorage = new SolFSStorage();
                    _objStorage.FileName = _strDataLocation;
                    _objStorage.DestroyOnProcessTerminated = true;
                    _objStorage.PageSize = c_iPageSize;
                    _objStorage.UseTransactions = true;
                    _objStorage.UseAccessTime = true;
                    if (_blnReadOnly)
                    {
                        _objStorage.ReadOnly = true;
                    }
                    try
                    {
                    // Corruption is only reported here; opening still goes ahead.
                    if(_objStorage.IsCorrupted)
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSCorrupt, string.Format("At storage open, SolFS reported that the workspace {0} is corrupt!", Label), null);
                    }
                    catch(Exception ex)
                    {
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSCorrupt, "SolFS returned an exception while checking whether the drive is corrupted..", ex);
                    }
                    try
                    {
                        _objStorage.Open(StorageOpenMode.solfsOpenMountRW);
                    }
                    catch (Exception e)
                    {
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSOpen, "Failed to open SolFS storage.", e);
                        close();
                        return false;
                    }
                    try
                    {
                        // A wrong Key surfaces here as an exception, after the image is already
                        // open, which is why the catch closes it.
                        _objStorage.SetPassword(_strKey);
                    }
                    catch (Exception e)
                    {
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSPassword, "The password for the SolFS image was incorrect. ==> Probably, the image file or xml file was copied from another user. To fix, remove the image file. All data will need to be resynced from the server.", e);
                        close();
                        return false;
                    }
                    try
                    {
                        // The logo is kept to 30 characters: a 40-character label becomes its
                        // first 27 characters plus "...". Any failure setting the logo is ignored.
                        if (_strLabel.Length>30)
                        {
                            _objStorage.Logo = string.Format("{0}...", _strLabel.Substring(0, 27));
                        }
                        else
                        {
                            _objStorage.Logo = _strLabel;                            
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
                else
                {
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSImageMissing, "Tried to open a SolFSReplica while the imagefile doesn't exist! We'll try and re-create the image now", null);
                    if (create())
                    {
                        return open();
                    }
                    return false;
                }
                return mount();
            }
            catch (Exception e)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSOpen, "Failed to open SolFS", e);
                return false;
            }
        }
        /// <summary>
        /// Closes with force; close(bool) allows a gentle close.
        /// </summary>
        public bool close()
        {
            return close(true);
        }
        /// <summary>
        /// Deletes only the image file. The result is true also when DataLocation is empty or the
        /// file is already gone.
        /// </summary>
        public bool destroy()
        {
            try
            {
                if (!string.IsNullOrEmpty(_strDataLocation) && File.Exists(_strDataLocation))
                {
                    File.Delete(_strDataLocation);
                }
                return true;
            }
            catch (Exception e)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSDestroy, "Failed to destroy the SolFS storage", e);
                return false;
            }
        }

        /// <summary>
        /// Storage teardown runs only when the storage is active; icon removal is always tried.
        /// Errors in either are only logged. The result is whether the storage ended inactive.
        /// </summary>
        public bool close(bool pForce)
        {
            if (_objStorage != null && _objStorage.Active)
            {
                removeAllMountingPoints();
                try
                {
                    _objStorage.Close(pForce);
                }
                catch (Exception e)
                {
                    log.Info(string.Format("Failed to close SolFS storage. (forced: {0})", pForce.ToString()));
                    log.Info(e.Message);
                    log.Info(e.StackTrace);
                }
            }
            try
            {
                UnsetIcon();
            }
            catch (Exception e)
            {
                log.Info("Failed to unset the drive icon");
                log.Info(e.Message);
                log.Info(e.StackTrace);
            }
            return !_objStorage.Active;
        }

        /// <summary>
        /// An inactive storage with a file name is opened first, because mounting points can only
        /// be listed on an open storage. If that open fails, it reports and returns. It ends by
        /// closing the storage without force, so close(bool) then closes an already-closed storage.
        /// </summary>
        void removeAllMountingPoints()
        {
            int intMountPoints = 0;

            if (!_objStorage.Active && !string.IsNullOrEmpty(_objStorage.FileName))
            {
                try
                {
                    _objStorage.Open(StorageOpenMode.solfsOpenMountRW);
                }
                catch (Exception e)
                {
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSMountingPoints, "Unable to remove SolFS mounting points", e);
                    return;
                }
            }

            try
            {
                string strMountPoint = string.Empty;
                    uint uintFlags;

                    // The mounting points are visited from the last index down to 0, so every
                    // reported mounting point is deleted.
                    intMountPoints = _objStorage.GetMountingPointCount();

                    for (int intX = intMountPoints - 1; intX >= 0; intX--)
                    {
                        try
                        {
                            // The LUID filled in by GetMountingPoint is passed unchanged to
                            // DeleteMountingPoint, so the same point, flags and user scope are
                            // removed. A failure on one point is reported and the loop goes on.
                            LUID objLUID = new LUID();
                            _objStorage.GetMountingPoint(intX, out strMountPoint, out uintFlags, ref objLUID);
                            _objStorage.DeleteMountingPoint(strMountPoint, uintFlags, ref objLUID);
                        }
                        catch (Exception ex)
                        {
                            Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSMountingPoints, "Failed to remove mounting point", ex);
                        }
                    }
            }
            catch (Exception ex)
            {
                Singleton<ErrorReportManager>.Instance.Report(LogCode.SolFSMountingPoints, "Failed to remove mounting points", ex);
            }

            try
            {
                _objStorage.Close(false);
            }
            catch(Exception e)
            {
                log.Info("Failed to gently close SolFS storage");
                log.Info(e.Message);
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// A mount point in an invalid format, or one naming a drive that already exists, is
        /// swapped for the first unused drive, and MountPoint is overwritten. It returns false if
        /// none is free. Exceptions from AddMountingPoint reach the caller; in create they lead to
        /// a retry.
        /// </summary>
        bool mount()
        {
            if(!Drive.ValidFormat(_strMountPoint) || Drive.Exists(_strMountPoint))
            {
                log.Debug(string.Format("The path {0} is invalid!", _strMountPoint));
                log.Debug("The next unused drive will be used.");
                string path = Drive.firstUnusedDrive();
                if (string.IsNullOrEmpty(path))
                {
                    log.Debug("There are no more Drives available. All drives are in use.");
                    return false;
                }
                MountPoint = path;
                log.Debug(string.Format("Your workspace will be mounted to {0}.", _strMountPoint));
            }

            // First argument tells the letter of the drive that will be mounted
            // Second argument tells which users has access to the mounted drive. 
            if (_bMountForAllUsers)
            {
                // Only the first two characters are used, for example "E:" from "E:\".
                _objStorage.AddMountingPoint(_strMountPoint.Substring(0, 2), c_uiMountFlagsAllUsers);
            }
            else
            {
                _objStorage.AddMountingPoint(_strMountPoint.Substring(0, 2), c_uiMountFlagsLoggedUser);
            }

            // Delete protection is applied to the mount point's root as soon as the drive is
            // added.
            filesystem.SetDeleteProtection(GlobalPathFactory.GetRootless().CreateFromAbsolutePath("", _strMountPoint), true);

            try
            {
                // An icon failure is only logged, so the drive stays mounted and mount still
                // returns true.
                SetIcon(); 
            }
            catch (Exception e)
            {
                log.Info("Failed to unset the drive icon");
                log.Info(e.Message);
                log.Info(e.StackTrace);
            }
            return true;
        }

        /// <summary>
        /// Recurses into every subdirectory and adds each file's Length. Access errors are not
        /// caught here, so they reach the Size getter's caller.
        /// </summary>
        static long getDirectorySize(DirectoryInfo dir)
        {
            long size = 0;
            FileSystemInfo[] list = dir.GetFileSystemInfos();

            foreach (var item in list)
            {
                if (item is DirectoryInfo)
                {
                    size += getDirectorySize((DirectoryInfo)item);
                }
                else
                {
                    if (item is FileInfo)
                        size += ((FileInfo)item).Length;
                }
            }
            return size;
        }

        public bool dataLocationExists()
        {
            return File.Exists(_strDataLocation);
        }

        /// <summary>
        /// Writes the full path of IconPath as the default value of
        /// Drives\&lt;letter&gt;\DefaultIcon under the current user. A relative IconPath is
        /// resolved against the process's current directory.
        /// </summary>
        public void SetIcon()
        {
           GetDrivesRegistryKey().CreateSubKey(DriveLetter).CreateSubKey("DefaultIcon").SetValue("", Path.GetFullPath(IconPath));
        }

        //Fjerne iconet igen fra Win Explorer(ved Unmount af Workspace)
        public void UnsetIcon()
        {
            // The existence check is needed because DeleteSubKeyTree throws when the subkey is
            // missing. Deleting the tree removes the DefaultIcon entry that SetIcon created.
            if(GetDrivesRegistryKey().OpenSubKey(DriveLetter) != null)
                GetDrivesRegistryKey().DeleteSubKeyTree(DriveLetter);
        }

        /// <summary>
        /// Returns a writable Drives key under the current user's Explorer application key,
        /// creating either level when it is missing. Each call opens new key handles.
        /// </summary>
        public RegistryKey GetDrivesRegistryKey()
        {
            var machine = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Classes\\Applications\\explorer.exe", true);
            if (machine == null)
            {
                machine = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Classes\\Applications\\explorer.exe");
            }
            var drive = machine.OpenSubKey("Drives", true);                       
            if (drive == null)
            {
                drive = machine.CreateSubKey("Drives"); 
            }
            return drive; 
        }
        #endregion
    }



    /// <summary>
    /// Win32 imports for creating, removing and querying DOS device names, with the flag values for
    /// DefineDosDevice.
    /// </summary>
    public class VolumeFunctions
    {
        /// <summary>
        /// These values are combined bitwise into DefineDosDevice's dwFlags; DDD_REMOVE_DEFINITION
        /// removes a mapping instead of defining one.
        /// </summary>
        internal const uint
            DDD_RAW_TARGET_PATH = 0x00000001,
            DDD_REMOVE_DEFINITION = 0x00000002,
            DDD_EXACT_MATCH_ON_REMOVE = 0x00000004,
            DDD_NO_BROADCAST_SYSTEM = 0x00000008;


        [DllImport("kernel32.dll")]
        internal static extern bool DefineDosDevice(uint dwFlags, string lpDeviceName, string lpTargetPath);

        /// <summary>
        /// In Win32 it returns the number of characters stored in lpTargetPath, or 0 on failure;
        /// ucchMax is that buffer's capacity.
        /// </summary>
        [DllImport("Kernel32.dll")]
        internal static extern uint QueryDosDevice(string lpDeviceName, string lpTargetPath, uint ucchMax);

        
    }


}
