// Stand-in for the SolFS .NET API (SolFSDrv, EldoS/nsoftware, not served by any registry): the container members that
// 065's SolFSV5 virtual drive calls. There is no SolFS driver on this system: module status says not installed,
// opening a container (and so mounting it) is refused with the request in the message; the settings the caller makes
// before opening are kept as given, and a container file that is missing counts as corrupt.
using System;
using System.Collections.Generic;
using System.IO;

namespace SolFSDrv
{
    public enum StorageOpenMode { solfsOpenMountRW, solfsOpenMountRO }

    public enum SolFSEncryption { solfsEncNone, solfsEncBlowfish }

    public struct LUID
    {
        public uint LowPart;
        public int HighPart;
    }

    public struct ModuleStatus
    {
        public bool Installed;
        public uint Version;
    }

    public partial class SolFSStorage : IDisposable
    {
        static string registrationKey;
        private readonly List<(string point, uint flags)> mountingPoints = new List<(string, uint)>();

        public static void SetRegistrationKey(string key) => registrationKey = key;

        public SolFSStorage()
        {
        }

        /// <summary>Creates a new container file: refused, there is no SolFS library on this system to format it.</summary>
        public SolFSStorage(string fileName, bool overwrite, int pageSize, bool useTransactions, bool useAccessTime, char separator, string logo)
        {
            FileName = fileName;
            Logo = logo;
            throw new IOException(string.Format("SolFS stand-in: no SolFS library is installed on this system to create '{0}' ({1} byte pages, label {2})", fileName, pageSize, logo));
        }

        /// <summary>The module (2: driver, 4: helper) of the product: never installed here.</summary>
        public static void GetModuleStatus(string productName, int module, out bool installed, out uint latestVersion, out uint currentVersion, out ModuleStatus status)
        {
            installed = false;
            latestVersion = currentVersion = 0;
            status = new ModuleStatus { Installed = false, Version = 0 };
        }

        public bool DestroyOnProcessTerminated { get; set; }
        public bool CaseSensitive { get; set; }
        public string FileName { get; set; }
        public uint PageSize { get; set; }
        public bool UseTransactions { get; set; }
        public bool UseAccessTime { get; set; }
        public bool ReadOnly { get; set; }
        public string Logo { get; set; }
        public bool Active { get; private set; }
        public SolFSEncryption Encryption { get; private set; }
        private string password;

        public bool IsCorrupted => string.IsNullOrEmpty(FileName) || !File.Exists(FileName);

        public void SetEncryption(SolFSEncryption encryption, string unused, string key)
        {
            Encryption = encryption;
            password = key;
        }

        public void SetPassword(string key) => password = key;

        public void Open(StorageOpenMode mode)
        {
            throw new IOException(string.Format("SolFS stand-in: no SolFS driver is installed on this system to open '{0}' ({1}, {2} key{3})",
                FileName, mode, Encryption, string.IsNullOrEmpty(registrationKey) ? ", unregistered" : ""));
        }

        public void Close(bool force)
        {
            Active = false;
            mountingPoints.Clear();
        }

        public int GetMountingPointCount() => mountingPoints.Count;

        public void GetMountingPoint(int index, out string mountingPoint, out uint flags, ref LUID luid)
        {
            mountingPoint = mountingPoints[index].point;
            flags = mountingPoints[index].flags;
        }

        public void AddMountingPoint(string mountingPoint, uint flags)
        {
            if (!Active)
                throw new IOException("SolFS stand-in: storage '" + FileName + "' is not open, so it can't be mounted at " + mountingPoint);
            mountingPoints.Add((mountingPoint, flags));
        }

        public void DeleteMountingPoint(string mountingPoint, uint flags, ref LUID luid)
        {
            mountingPoints.RemoveAll(m => m.point == mountingPoint);
        }

        public void Dispose() => Close(true);
    }
}
