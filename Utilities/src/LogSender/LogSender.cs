using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading.Tasks;

namespace Utilities.LogSender
{
    /// <summary>
    /// Written from its callers (068 LoggingTask sets the paths, AboutController exports the logs, the SendLogFiles
    /// pipe message sends them): packs the client's log files and databases into one zip. download() leaves it in the
    /// temp folder for the user; send() posts it to the error reporter's secure log address.
    /// </summary>
    public static class LogSender
    {
        public static string LogPath { get; set; }
        public static string RoamingDatabaseFilePath { get; set; }
        public static string LocalDatabaseFilePath { get; set; }
        public static string ArchiveDatabaseFolderPath { get; set; }
        public static string ArchiveFilePath { get; set; }
        public static string TempFilePath { get; set; }
        public static Guid LocationID { get; set; }
        public static string BrandingName { get; set; }

        /// <summary>Packs everything into a zip in the temp folder and returns its path.</summary>
        public static string download()
        {
            return pack(int.MaxValue);
        }

        /// <summary>Posts the files changed in the last pMaxLogFileAge days, in the background, to the error reporter's secure log address.</summary>
        public static void send(int pMaxLogFileAge)
        {
            string strZip = pack(pMaxLogFileAge);
            Task.Run(() =>
            {
                using (var client = new WebClient())
                {
                    var reporter = DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Reporter; // as LoggingTask sets it up
                    client.Proxy = reporter.SecureProxy;
                    client.QueryString["LocationID"] = LocationID.ToString();
                    client.UploadFile(reporter.SecureLogUrl, strZip);
                }
                File.Delete(strZip);
            });
        }

        private static string pack(int pMaxAgeDays)
        {
            DateTime dtOldest = pMaxAgeDays == int.MaxValue ? DateTime.MinValue : DateTime.Now.AddDays(-pMaxAgeDays);
            string strZip = Path.Combine(TempFilePath ?? Path.GetTempPath(), (BrandingName ?? "logs") + "-logs-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".zip");
            Directory.CreateDirectory(Path.GetDirectoryName(strZip));
            using (ZipArchive zip = ZipFile.Open(strZip, ZipArchiveMode.Create))
            {
                string strLogDir = LogPath == null ? null : (Directory.Exists(LogPath) ? LogPath : Path.GetDirectoryName(LogPath));
                add(zip, strLogDir, "logs", dtOldest);
                add(zip, ArchiveDatabaseFolderPath, "archives", dtOldest);
                foreach (string strFile in new[] { RoamingDatabaseFilePath, LocalDatabaseFilePath })
                    if (!string.IsNullOrEmpty(strFile) && File.Exists(strFile))
                        addFile(zip, strFile, Path.GetFileName(strFile));
            }
            return strZip;
        }

        private static void add(ZipArchive pZip, string pDir, string pEntryDir, DateTime pOldest)
        {
            if (string.IsNullOrEmpty(pDir) || !Directory.Exists(pDir))
                return;
            foreach (string strFile in Directory.GetFiles(pDir, "*", SearchOption.AllDirectories))
                if (File.GetLastWriteTime(strFile) >= pOldest)
                    addFile(pZip, strFile, pEntryDir + "/" + strFile.Substring(pDir.Length).TrimStart('/', '\\').Replace('\\', '/'));
        }

        /// <summary>Files in use (the open log, the databases) are read shared.</summary>
        private static void addFile(ZipArchive pZip, string pFile, string pEntry)
        {
            using (var source = new FileStream(pFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var target = pZip.CreateEntry(pEntry).Open())
                source.CopyTo(target);
        }
    }
}
