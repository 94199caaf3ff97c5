/*
 * Wraps a SolFS encrypted storage image so it can be created, opened, mounted at a drive letter,
 * closed and deleted. The constructor requires the SolFS drivers, sets the registration key and
 * leaves a placeholder storage object without a file. create() and open() each replace that
 * object: create() builds a new image at DataLocation, and open() reopens an existing one (or
 * creates it when missing). Both finish with mount(). The settings DataLocation, Label, Key,
 * MountPoint and ReadOnly must be set before these calls. Most failures are reported through
 * ErrorReporter and returned as false, but a constructor without drivers throws.
 */
using System;
using Utilities;
using System.IO;
using Utilities.ErrorReporting;
using SolFSDrv;
using log4net;
using System.Threading;

namespace BelnoZo.Business.VirtualDrive.SolFS
{
    public class vDrive: IvDrive
    {
        private ILog log = LogManager.GetLogger(System.Type.GetType("BelnoZo.Business.VirtualDrive.SolFS.vDrive"));
        /// <summary>
        /// Used both when creating an image and when reopening one, so both paths agree on a page
        /// size of 32768 bytes.
        /// </summary>
        private const int c_iPageSize = 32768;
        private const SolFSEncryption c_encryptionAlgorithm = (SolFSEncryption)3;
        /// <summary>
        /// Shared by open() and removeAllMountingPoints(), so both open the storage in the same
        /// mode.
        /// </summary>
        private const StorageOpenMode c_openMode = (StorageOpenMode)2;
        private string _strMountPoint;
        private string _strDataLocation;
        private string _strLabel;
        private string _strKey;
        private bool _blnReadOnly;
        private bool _blnEncrypted = true;
        private SolFSStorage _objStorage;
        /// <summary>
        /// Counts create() retries after a failed image creation. Retries stop once it reaches 3,
        /// which allows at most four attempts.
        /// </summary>
        private int _intInitializeRetrys = 0;

        public vDrive()
        {
            // Checked before anything else, so no instance exists on a machine without the
            // drivers.
            if (!DriversInstalled)
            {
                ErrorReporter.report(LogCode.SolFSDriversNotInstalled, "No drivers found for SolFS. ==> incorrectly installed?", true);
                throw new Exception("No drivers found to use the SolFS encrypted drive.");
            }

            string strKey = "YOUR_SOLFS_REGISTRATION_KEY";
            // A failure to set the registration key is reported, but construction continues.
            try
            {
                SolFSStorage.SetRegistrationKey(strKey);
            }
            catch (Exception ex)
            {
                ErrorReporter.report(LogCode.SetSolFSRegistrationKeyFailed, "Unable to set SolFS registry key.", ex);
            }

            // Placeholder with no file behind it. create() and open() dispose it and build their
            // own, then set these flags again on the new object.
            _objStorage = new SolFSStorage();
            _objStorage.DestroyOnProcessTerminated = true;
            _objStorage.CaseSensitive = true;
        }

        #region IvDrive Members

        public long Size
        {
            get {
                // Walks the mounted tree. A missing mount folder gives 0.
                if (Directory.Exists(_strMountPoint))
                {
                    return getDirectorySize(new DirectoryInfo(_strMountPoint));
                }
                return 0;
            }
        }

	    /// <summary>
	    /// Sums file lengths recursively, without counting folders themselves. A folder with files
	    /// of 10 and 20 bytes and a subfolder holding a 5-byte file gives 35. An exception while
	    /// listing a folder propagates to the caller of Size.
	    /// </summary>
	    private static long getDirectorySize(DirectoryInfo dir)
	    {
	        long total = 0;
	        FileSystemInfo[] fsis = dir.GetFileSystemInfos();
	        foreach (FileSystemInfo fsi in fsis)
	        {
	            if (fsi is DirectoryInfo)
	            {
	                total += getDirectorySize((DirectoryInfo) fsi);
	            }
	            else if (fsi is FileInfo)
	            {
	                total += (fsi as FileInfo).Length;
	            }
	        }
	        return total;
	    }

        public bool Locked
        {
            get { return false; }
        }

        public bool Corrupted
        {
            get
            {
                try
                {
                    // A read failure is reported and treated as not corrupted.
                    return _objStorage.IsCorrupted;
                }
                catch (Exception ex)
                {
                    ErrorReporter.report(LogCode.SolFSUnableToCheckCorruptionOnDrive, String.Format("Unable to get SolFs.isCorrupted property of the {0} workspace.", Label), ex);
                    return false;
                }
            }
        }

        private static bool DriversInstalled
        {
            get
            {
                //get if drivers from SolFS are installed
                bool installed;
                uint loaded;
                uint running;
                DriverStatus drStatus;

                // Only the installed flag is used. The loaded, running and status outputs are
                // ignored.
                SolFSStorage.GetDriversStatus(true, out installed, out loaded, out running, out drStatus, "DorneVio");

                return installed;
            }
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
            get
            {
                return _strDataLocation;
            }
            set
            {
                _strDataLocation = value;
            }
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
                return _strKey;
            }
            set
            {
                _strKey = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return _blnReadOnly;
            }
            set
            {
                _blnReadOnly = value;
            }
        }

        public bool Encrypted
        {
            get
            {
                return _blnEncrypted;
            }
            set
            {
                _blnEncrypted = value;
            }
        }

        public string IconPath
        {
            get
            {
                return "";
            }
            set
            {
                return;
            }
        }

        public bool create()
        {
            // Create the directory if this is required
            try
            {
                // The parent folder is ensured first. If that fails, create() returns false before
                // the existing storage is touched.
                DirectoryInfo aDir = Directory.GetParent(_strDataLocation);
                if (!aDir.Exists)
                    aDir.Create();
            }
            catch (Exception ex)
            {
                ErrorReporter.report(LogCode.APP_203, string.Format("The parent directory for image {0} did not exist yet. We attempted to create it, but that failed!", DataLocation), ex);
                return false;
            }

            // Now create the image
            try
            {
                // The previous storage object is released before a new one is built on the data
                // location.
                _objStorage.Dispose();

                _objStorage = new SolFSStorage(DataLocation,
                    true, c_iPageSize,
                     true, true,
                     Path.DirectorySeparatorChar,
                     Label);

                _objStorage.DestroyOnProcessTerminated = true;
                _objStorage.CaseSensitive = true;
                // Key serves as both the encryption key and the password. open() later passes the
                // same Key to SetPassword.
                _objStorage.SetEncryption(c_encryptionAlgorithm, "", Key);
                _objStorage.SetPassword(Key);

                // The mount result becomes the result of create().
                return mount();                
            }
            catch (Exception ex)
            {
                // Waits 500 ms and calls create() again from the start, which repeats the
                // parent-folder check as well.
                if (_intInitializeRetrys < 3)
                {
                    _intInitializeRetrys += 1;
                    Thread.Sleep(500);
                    return create();
                }

                ErrorReporter.report(LogCode.APP_203, "Formatting Failed.", ex);
                return false;
            }
        }

        public bool open()
        {
            try
            {
                if (File.Exists(_strDataLocation))
                {
                    try
                    {
                        // A compressed image file is decompressed before SolFS reads it. A failure
                        // here is reported, but opening continues.
                        if (FileOperations.isCompressed(_strDataLocation))
                        {
                            log.Info(String.Format("The image file {0} was compressed: attempting to decompress it again!", DataLocation));
                            FileOperations.UnCompressFile(_strDataLocation);
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorReporter.report(LogCode.SolFSUnableToCheckCorruptionOnDrive, "Failed to check whether the image file was corrupt or not, or failed to decompress it", ex);
                    }

                    // Any active storage is closed, which removes its mounting points, and then
                    // disposed. Exceptions here are only logged at debug level.
                    try
                    {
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

                    // A fresh storage object is configured with file, page size, transactions and
                    // access time before Open is called, because these settings are given before
                    // the file is opened.
                    _objStorage = new SolFSStorage();
	                _objStorage.FileName = _strDataLocation;
					_objStorage.DestroyOnProcessTerminated = true;
	                _objStorage.PageSize = c_iPageSize;
	                _objStorage.UseTransactions = true;
                    _objStorage.UseAccessTime = true;

                    if (_blnReadOnly)
                        _objStorage.ReadOnly = true;

                    try
                    {
                        // Corruption is only reported, and Open is still attempted.
                        if (_objStorage.IsCorrupted)
                        {
                            ErrorReporter.report(LogCode.SolFSIsCorrupted, String.Format("At storage open, SolFS reported that the workspace {0} is corrupt!", Label), true);
                        }
                        _objStorage.Open(c_openMode);
                    }
                    catch (Exception ex)
                    {
                        ErrorReporter.report(LogCode.SolFSOpenFailed, "Failed to open SolFS storage.", ex);
                        // close() acts only if the storage became active, so a storage that never
                        // opened is left as is.
                        close();
                        return false;
                    }


                    try
                    {
                        // The password is applied after Open. An exception here is reported as a
                        // wrong key, and the storage is closed.
                        _objStorage.SetPassword(_strKey);
                    }
                    catch (Exception ex)
                    {
                        ErrorReporter.report(LogCode.SolFSPasswordIncorrect, "The password for the SolFS image was incorrect. ==> Probably, the image file or xml file was copied from another user. To fix, remove the image file. All data will need to be resynced from the server.", ex);
                        close();
                        return false;
                    }

                    // Finally, set a logo and mount the image.
                    try
                    {
                        // The label is shown as the logo. A failure is ignored.
                        _objStorage.Logo = _strLabel;
                    }
                    catch (Exception)
                    {
                        // It is not important that we fail => continue
                    }
                }
                else
                {
                    // A missing image is created, which also mounts it. open() then runs again on
                    // the new file, closing that storage first if it is active.
                    ErrorReporter.report(LogCode.SolFSDataLocationDoesNotExist, "Tried to open a SolFSReplica while the imagefile doesn't exist! We'll try and re-create the image now", true);
                    var recreate = create();
	                if (recreate)
	                {
		                return open();
	                }
	                else
	                {
		                return false;
	                }
                }

                // Reached only on the existing-file path, after the password succeeded.
                return mount();
            }
            catch (Exception ex)
            {
                ErrorReporter.report(LogCode.SolFSOpenFailed, "Failed to open SolFS", ex);
            }

            return false;
        }

        public bool close()
        {
            // The parameterless close always forces.
            return close(true);
        }

        public bool destroy()
        {
            try
            {
                // Only the image file is deleted, and an open storage is not closed here. An empty
                // or null location, or a missing file, still returns true.
                if (!string.IsNullOrEmpty(_strDataLocation))
                {
                    if (File.Exists(_strDataLocation))
                    {
                        File.Delete(_strDataLocation);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorReporter.report(LogCode.SolFSDestroyFailed, "Failed to destroy the SolFS storage", ex);
                return false;
            }
        }

        public bool close(bool pForce)
        {
            // Acts only on an active storage. The result is whether the storage ends up inactive,
            // so an already-closed storage returns true.
            if(_objStorage != null && _objStorage.Active)
            {
                // Mounting points are removed before the storage is closed.
                removeAllMountingPoints();
                try
                {
                    _objStorage.Close(pForce);
                }
                catch (Exception ex)
                {
                    log.Info(String.Format("Failed to close SolFS storage. (forced: {0})", pForce.ToString()));
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }
            }
            return !_objStorage.Active;
        }

        private void removeAllMountingPoints()
        {
            int mountingPointCount = 0;

            // An inactive storage that has a file is opened so its mounting points can be listed.
            // If that fails, nothing is removed.
            if (!_objStorage.Active && !String.IsNullOrEmpty(_objStorage.FileName))
            {
                try
                {
                    _objStorage.Open(c_openMode);
                }
                catch (Exception ex)
                {
                    ErrorReporter.report(LogCode.SolFSRemoveMountPointsFailed, "Unable to remove SolFS mounting points", ex);
                    return;
                }
            }

            try
            {
                string mountpoint = string.Empty;
                // Counts down from the last index so that deleting a point does not shift the
                // indices still to be visited. A count of 2 visits index 1 and then index 0.
                mountingPointCount = _objStorage.GetMountingPointCount() - 1;
                for (int i = mountingPointCount; i >= 0; i--)
                {
                    _objStorage.GetMountingPoint(i, ref mountpoint);
                    _objStorage.DeleteMountingPoint(mountpoint);
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.report(LogCode.SolFSRemoveMountPointsFailed, "Failed to remove mounting points", ex);
            }

            try
            {
                // This closes the storage itself. The Close(pForce) in close(bool) may therefore
                // meet an already inactive storage, and any exception it raises is only logged.
                _objStorage.Close(false);
            }
            catch (Exception ex)
            {
                log.Info("Failed to gently close SolFS storage");
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads _strMountPoint and may replace it, so MountPoint afterwards holds the drive that
        /// was actually used.
        /// </summary>
        private bool mount()
        {
            // Check if there is a correct drive letter selected.
            // If not, check which is the fist unused driveletter, and use that.
            if (Drive.ValidFormat(_strMountPoint) == false || Drive.Exists(_strMountPoint) == true)
            {
                log.Debug(String.Format("The path {0} is invalid!", _strMountPoint));
                log.Debug("The next unused drive will be used.");
                // An invalid mount point, or one whose drive already exists, is swapped for the
                // first unused drive. If no drive is free, mount() returns false without adding a
                // mounting point.
                string drives = Drive.firstUnusedDrive();

                if (String.IsNullOrEmpty(drives))
                {
                    log.Debug("There are no more Drives available. All drives are in use.");
                    return false;
                }

                MountPoint = drives;
                log.Debug(String.Format("Your workspace will be mounted to {0}.", _strMountPoint));
            }

            // Only the first two characters are used, so "E:\Work" mounts as "E:". This requires a
            // mount point of at least two characters.
            _objStorage.AddMountingPoint(_strMountPoint.Substring(0, 2));

            return true;
        }

        public bool dataLocationExists()
        {
            return File.Exists(_strDataLocation);
        }

        #endregion
    }
}
