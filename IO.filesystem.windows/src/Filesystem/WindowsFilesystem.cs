using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IO.Filesystem;
using IO.filesystem.windows.Filters;
using IO.Path;
using Logging;

namespace IO.filesystem.windows
{
    /// <summary>
    /// The Windows filesystem: space and drive queries through DriveInfo, resources beside the program, and locking,
    /// read-only and delete protection through the callback filter (CallbackfilterWrapper), the counterpart of
    /// MacFilesystem's ReadonlyHelper.
    /// </summary>
    public class WindowsFilesystem : IFilesystem
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(WindowsFilesystem));
        private static string legacySyncer;

        /// <summary>Attaches the callback filter; rules deny writes to the given sync program (file name).</summary>
        public static void Initialize(string pLegacySyncer)
        {
            legacySyncer = pLegacySyncer;
            CallbackfilterWrapper.Instance.Initialize(pLegacySyncer);
        }

        private static CallbackfilterWrapper Filter => CallbackfilterWrapper.Instance;

        /// <summary>Free bytes on the drive of the path, or -1 when it can't be read.</summary>
        public long GetAvailableSpace(string drivePath)
        {
            try
            {
                return new DriveInfo(GetDriveRoot(drivePath)).AvailableFreeSpace;
            }
            catch (Exception ex)
            {
                log.Warn("Failed to get the available space of " + drivePath, ex);
                return -1;
            }
        }

        /// <summary>Free share of the drive in percent (0 to 100); 101 marks a failure, as on macOS.</summary>
        public int GetAvailableSpacePercentage(string drivePath)
        {
            try
            {
                var drive = new DriveInfo(GetDriveRoot(drivePath));
                return (int)(drive.AvailableFreeSpace * 100 / drive.TotalSize);
            }
            catch (Exception ex)
            {
                log.Warn("Failed to get the available space percentage of " + drivePath, ex);
                return 101;
            }
        }

        public string GetDriveRoot(IPath path)
        {
            return GetDriveRoot(path.Absolute);
        }

        /// <summary>The root of the path, e.g. "C:\" or "\\server\share"; the path itself when it has none.</summary>
        public string GetDriveRoot(string path)
        {
            var root = System.IO.Path.GetPathRoot(path);
            return string.IsNullOrEmpty(root) ? path : root;
        }

        /// <summary>Bytes of all files below the path; 0 when it is no folder.</summary>
        public long GetDirectorySize(IPath path)
        {
            var dir = new DirectoryInfo(path.Absolute);
            return dir.Exists ? dir.EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
        }

        public string GetFilePathFromResources(string fileName)
        {
            return System.IO.Path.Combine(GetResourceFolder(), fileName);
        }

        /// <summary>The Windows program keeps its resources in its own folder.</summary>
        public string GetResourceFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public string GetMountDir()
        {
            return InternalGetMountDir() + System.IO.Path.DirectorySeparatorChar;
        }

        public string GetMountDir(string label)
        {
            return System.IO.Path.Combine(InternalGetMountDir(), label);
        }

        /// <summary>The user's folder with the program's name, e.g. C:\Users\ann\BelnoZo.</summary>
        private static string InternalGetMountDir()
        {
            var appName = Assembly.GetEntryAssembly()?.GetName().Name ?? System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), appName);
        }

        public void LockPath(IPath path)
        {
            Filter.LockPath(path);
        }

        public void UnlockPath(IPath path)
        {
            Filter.UnlockPath(path);
        }

        public void SetAccessToPath(PathAccessInfo pPathAccessInfo)
        {
            Filter.SetAccessToPath(pPathAccessInfo);
        }

        public void SetAccessToPaths(IEnumerable<PathAccessInfo> pPathAccessInfos)
        {
            Filter.SetAccessToPaths(pPathAccessInfos);
        }

        public void ResetAccessToPath(IPath path)
        {
            Filter.ResetAccessToPath(path);
        }

        public void ExitReadOnlyDrive()
        {
            Filter.ExitReadOnlyDrive();
        }

        /// <summary>Attaches the filter again when Initialize could not (or it was never run).</summary>
        public void StartReadOnlyDrive()
        {
            if (!Filter.Initialized)
                Filter.Initialize(legacySyncer);
        }

        public void SetDeleteProtection(IPath path, bool on)
        {
            Filter.SetDeleteProtection(path, on);
        }

        /// <summary>Sets a folder icon the Windows way: a hidden desktop.ini naming the icon, and the folder marked read-only.</summary>
        public bool SetIcon(string iconLocation, string pathWhereTheIconIsSet)
        {
            try
            {
                var ini = System.IO.Path.Combine(pathWhereTheIconIsSet, "desktop.ini");
                if (System.IO.File.Exists(ini)) System.IO.File.SetAttributes(ini, FileAttributes.Normal);
                System.IO.File.WriteAllText(ini, "[.ShellClassInfo]\r\nIconResource=" + iconLocation + ",0\r\n");
                System.IO.File.SetAttributes(ini, FileAttributes.Hidden | FileAttributes.System);
                var dir = new DirectoryInfo(pathWhereTheIconIsSet);
                dir.Attributes |= FileAttributes.ReadOnly;
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Setting the icon[" + iconLocation + "] to [" + pathWhereTheIconIsSet + "] failed", ex);
                return false;
            }
        }

        /// <summary>Renames the volume labelled oldLabel; false when there is none or the label can't be set.</summary>
        public bool RenameDisk(string oldLabel, string newLabel)
        {
            try
            {
                var drive = DriveInfo.GetDrives().FirstOrDefault(d => d.IsReady && d.VolumeLabel == oldLabel);
                if (drive == null) return false;
                drive.VolumeLabel = newLabel;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
