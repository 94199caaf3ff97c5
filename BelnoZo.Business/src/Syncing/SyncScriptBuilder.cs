/*
 * Builds and writes the Unison profile and helper files for one sync run, and removes them again
 * afterwards. `create` first lets the subclass apply proxy settings via `setProxy` and
 * `handleEnvarArgs`. It then writes the connection script to a temp `.bat`, or uses
 * `ConnectionScriptPath`. Finally it writes `<ArchiveDir>/<Name>.prf`, which points `sshcmd` at
 * that script. Every file this class creates is recorded in `_lstCreatedFiles`, so that `cleanup`
 * can delete it after first closing or killing the subclass's child processes. `EnvVars`, `Exe`
 * and `Args` expose what the caller needs to launch Unison, starting with the `UNISON` archive
 * directory and the local hostname.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using ErrorHandling;
using Logging;
using DaldeNor;
using Problems.Sync;
using SyncLib.DB;
using SyncLib.DB.Problems;
using Utilities;
using Vault;
using static System.Environment;
using static System.IO.Path;
using static DaldeNor.CurrentEnvironment;

namespace BelnoZo.Business.Syncing
{
    public abstract class SyncScriptBuilder : ISyncScriptBuilder
    {
        private readonly ISyncInfo _objSyncInfo;
        private readonly ISyncSettings _objSyncSettings;
        /// <summary>
        /// Paths of the profile and temp files created here, in creation order. `cleanup` deletes
        /// them in reverse and keeps any entry it could not delete.
        /// </summary>
        private readonly List<string> _lstCreatedFiles;
        /// <summary>
        /// Environment variables for the Unison process. Names must be unique, because `addEnvVar`
        /// uses `Dictionary.Add`.
        /// </summary>
        private readonly Dictionary<string, string> _dicEnvVars;
        private static readonly ILog log = LogManager.GetClassLogger("SyncScriptBuilder");

        protected ISyncInfo SyncInfo => _objSyncInfo;
        protected ISyncSettings SyncSettings
        {
            get { return _objSyncSettings; }
        }

        /// <summary>
        /// True means the connection script is written to a temp `.bat` file. False means
        /// `ConnectionScriptPath` is used as-is, and the profile also gets `sshargs = -env`.
        /// </summary>
        protected bool WriteBatFile { get; set; }

        protected SyncScriptBuilder(ISyncInfo pSyncInfo, ISyncSettings pSyncSettings)
        {
            _objSyncInfo = pSyncInfo;
            _objSyncSettings = pSyncSettings;
            _lstCreatedFiles = new List<string>();
            _dicEnvVars = new Dictionary<string, string>();
            // Seeds the variables before any subclass code runs. A subclass adding "UNISON" or
            // "UNISONLOCALHOSTNAME" again would throw.
            addEnvVar("UNISON", _objSyncInfo.ArchiveDir);
            addEnvVar("UNISONLOCALHOSTNAME", _objSyncInfo.LocalHostname);
            WriteBatFile = true;
        }

        public void create()
        {
            // Proxy handling runs first so the subclass has its proxy values before
            // `ConnectionScript` is read below.
            handleProxy();
            handleEnvarArgs();

            string sConnectionScriptFile;

            if (WriteBatFile)
            {
                // Allows up to 100 attempts at creating the temp file before giving up.
                sConnectionScriptFile = writeTempFile(ConnectionScript, ".bat", 100);
            }
            else
            {
                sConnectionScriptFile = ConnectionScriptPath;
            }
            string sProfile = createProfile(sConnectionScriptFile);
            log.Debug($"Unison profile = {sProfile}");

            string sProfileFile = saveProfile(sProfile);


            try
            {
                // Keeps numbered copies such as `Name_1.prf` and `Name_2.prf`, using the first
                // number not yet taken. Any failure while copying is ignored, so it never stops
                // the sync.
                if (Settings.KeepUnisonProfiles)
                {
                    string tryName;
                    int i = 1;
                    do
                    {
                        tryName =
                            $"{_objSyncInfo.ArchiveDir}{Path.DirectorySeparatorChar}{_objSyncInfo.Name}_{i}.prf";
                        i++;
                    } while (File.Exists(tryName));
                    File.Copy(sProfileFile, tryName);
                }
            }
            catch
            {
            }
        }

        public void cleanup()
        {
            // For each child process, first asks it to close its main window. It then polls every
            // 250 ms for up to 60000 ms, which is 240 checks, and kills the process if it is still
            // running. The error log and report follow whenever the process was still running when
            // this began.
            if (ChildProcesses != null)
            {
                foreach (uint childPId in ChildProcesses)
                {
                    try
                    {
                        Process sysproc = Process.GetProcessById((int) childPId);
                        if (sysproc != null && !sysproc.HasExited)
                        {
                            sysproc.CloseMainWindow();
                            for (int i = 0; (sysproc != null) && (!sysproc.HasExited) && (i < 60000); i += 250)
                                Thread.Sleep(250);
                            if (sysproc != null && !sysproc.HasExited)
                            {
                                sysproc.Kill();
                                log?.Info("Unison killed !!! soft kill needed more than 60 sec");
                            }
                            log.Error($"Had to kill child process {sysproc.ProcessName}");
                            Singleton<ErrorReportManager>.Instance.Report(
                                LogCode.UNISON_KILLED,
                                $"Had to kill child process {sysproc.ProcessName}", null);
                        }
                    }
                    catch (ArgumentException)
                    {
                    }
                    catch (Exception e)
                    {
                        Singleton<ErrorReportManager>.Instance.
                            Report(LogCode.UNISON_KILLED,
                            "An exception occurred while fetching client processes.", e);
                    }
                }
            }
            // Walks from the last entry down. A file that fails to delete stays in the list and is
            // reported.
            for (int i = _lstCreatedFiles.Count; i > 0; i--)
            {
                try
                {
                    string sFile = _lstCreatedFiles[i - 1];
                    if (File.Exists(sFile))
                    {
                        File.Delete(sFile);
                    }
                    _lstCreatedFiles.Remove(sFile);
                }
                catch (Exception e)
                {
                    Singleton<ErrorReportManager>.Instance.Report(LogCode.GENERATE_HELPER_SCRIPT_ERROR,
                        $"Failed to delete created file {_lstCreatedFiles[i - 1]} during Sync Cleanup.", e);
                }
            }
        }

        public Dictionary<string, string> EnvVars => _dicEnvVars;

        public string Exe => _objSyncSettings.UnisonExe;

        public virtual string Args => _objSyncInfo.Name;

        /// <summary>
        /// Cuts a path at the first segment that starts with a space. For example, on Windows
        /// `docs\ old\x` becomes `docs`, and ` a\b` becomes an empty string.
        /// </summary>
        private string RewritePathsWithoutLeadingSpacesInFolders(string path)
        {
            return string.Join(DirectorySeparatorChar.ToString(), path
                .Split(DirectorySeparatorChar)
                .TakeWhile(dir => !dir.StartsWith(" ")));
        }

        /// <summary>
        /// Unison profile paths use forward slashes, so backslashes are turned into `/`.
        /// </summary>
        private string RewriteDirSeperator(string path)
        {
            return path.Replace('\\', '/');
        }

        /// <summary>
        /// The two `root` lines come first, local then remote. The `rootalias` lines map the local
        /// host path to `LocalRootAlias`. The remote alias line is added only when both aliases are
        /// set.
        /// </summary>
        private string createProfile(string pConnectionScriptFile)
        {
            StringBuilder objBuilder = new StringBuilder();
            objBuilder.AppendLine($"root = {_objSyncInfo.LocalFolder.Replace("\\", "/")}");
            objBuilder.AppendLine($"root = {RemoteRoot}");
            if (!string.IsNullOrEmpty(SyncInfo.LocalRootAlias))
            {
                var leftPath = $"//{_objSyncInfo.LocalHostname}/{_objSyncInfo.LocalFolder}".Replace("\\", "/");
                var rightPath = _objSyncInfo.LocalRootAlias.Replace("\\", "/");
                objBuilder.AppendLine($"rootalias = {leftPath} -> {rightPath}");

                // also send the RootAlias of the other side for better conflict resolution,
                // but only if the originating client does have one.
                if (!string.IsNullOrEmpty(_objSyncInfo.RootAlias))
                {
                    objBuilder.AppendLine(
                        $"rootalias = //{_objSyncInfo.SynchronizerRemoteHostname}/{_objSyncInfo.RemotePath.TrimEnd('/')} ->  {_objSyncInfo.RootAlias}");
                }
            }
            if (CurrentEnvironment.Platform == OSPlatform.Windows)
            {
                // On Windows only the file name of the script goes into `sshcmd`, not its full
                // path.
                pConnectionScriptFile = GetFileName(pConnectionScriptFile);
            }
            objBuilder.AppendLine($"sshcmd = {pConnectionScriptFile}");
            if (WriteBatFile == false)
                objBuilder.AppendLine($"sshargs = -env");

            int replicaRootItemCount = 0;
            IEnumerable<string> syncPaths;
            // In FULL mode, paths are cut at space-led segments. If any path then ends up blank,
            // it stands for the whole replica root. In that case `replicaRootItemCount` is
            // positive, no `path` lines are written, and the entire root is synced.
            if (_objSyncInfo.SyncDirection == SyncLib.DB.SyncDirection.FULL)
            {
                syncPaths = _objSyncInfo.SyncPaths
                    .Select(RewritePathsWithoutLeadingSpacesInFolders)
                    .Select(RewriteDirSeperator)
                    .Distinct(StringComparer.CurrentCultureIgnoreCase);

                replicaRootItemCount = syncPaths.Count(path => string.IsNullOrWhiteSpace(path));
            }
            else
            {
                syncPaths = _objSyncInfo.SyncPaths
                    .Select(RewriteDirSeperator)
                    .Distinct(StringComparer.CurrentCultureIgnoreCase);
            }

            if (replicaRootItemCount == 0)
            {
                foreach (string path in syncPaths)
                {
                    if (path.StartsWith("/"))
                    {
                        // Unison `path` values are relative to the root, so a leading slash is
                        // dropped. For example, `/Projects/A` becomes `path = Projects/A`.
                        objBuilder.AppendLine($"path = {path.Substring(1)}");
                    }
                    else
                    {
                        objBuilder.AppendLine($"path = {path}");
                    }
                }
            }

            // ONE_WAY forces the remote root and ONE_WAY_SERVER forces the local folder, so that
            // side's version wins. FULL writes no `force` line.
            if (_objSyncInfo.SyncDirection == SyncLib.DB.SyncDirection.ONE_WAY)
            {
                objBuilder.AppendLine($"force = {RemoteRoot}");
            }
            else if (_objSyncInfo.SyncDirection == SyncLib.DB.SyncDirection.ONE_WAY_SERVER)
            {
                objBuilder.AppendLine($"force = {_objSyncInfo.LocalFolder.Replace("\\", "/")}");
            }

            // Blank ignore entries are skipped so that no empty `ignore =` line is written.
            foreach (string sIgnore in _objSyncInfo.IgnorePaths.Where(sIgnore => !string.IsNullOrWhiteSpace(sIgnore)))
            {
                objBuilder.AppendLine($"ignore = {sIgnore}");
            }


            // Fixed preferences for every run. `batch` runs Unison without asking questions, and
            // `ignorecase` matches the lower-case handling elsewhere in this code.
            objBuilder.AppendLine("batch = true");
            objBuilder.AppendLine("times = true");
            objBuilder.AppendLine($"fastcheck = {_objSyncInfo.FastCheck}");
            objBuilder.AppendLine("ignorecase = true"); /*true seems to be common, we should make sure we tested everything if changed to false! */
            objBuilder.AppendLine("perms = 0");

            if (CurrentEnvironment.Platform == OSPlatform.Windows)
            {
                objBuilder.AppendLine("ignoreinodenumbers = true");
            }

            objBuilder.AppendLine("ignorelocks = true");
            objBuilder.AppendLine("sortbysize = true");
            objBuilder.AppendLine("confirmbigdeletes = false");
            objBuilder.AppendLine("rsrc = false");
            objBuilder.AppendLine("halfduplex = true");
            objBuilder.AppendLine("log = false");
            objBuilder.AppendLine("unicode = true");

            return objBuilder.ToString();
        }

        /// <summary>
        /// Writes `&lt;ArchiveDir&gt;/&lt;Name&gt;.prf` as UTF-8, replacing any old file. The path
        /// is registered before writing so `cleanup` also removes a partly written file. It returns
        /// null after reporting a failure.
        /// </summary>
        private string saveProfile(string pProfile)
        {
            string sRetval = null;

            StreamWriter objWriter = null;
            try
            {
                sRetval = $"{_objSyncInfo.ArchiveDir}{DirectorySeparatorChar}{_objSyncInfo.Name}.prf";
                _lstCreatedFiles.Add(sRetval);
                objWriter = new StreamWriter(sRetval, false, Encoding.UTF8);
                objWriter.Write(pProfile);
            }
            catch (Exception e)
            {
                sRetval = null;
                Singleton<ErrorReportManager>.Instance.Report(LogCode.PROFILE_FILE_ERROR,
                    "An error occurred while creating unison profile file.", e);
            }
            finally
            {
                if (objWriter != null)
                {
                    objWriter.Close();
                    objWriter.Dispose();
                }
            }

            return sRetval;
        }

        /// <summary>
        /// `GetTempFileName` creates an empty unique file, which is then renamed to the wanted
        /// extension and registered for cleanup. If that fails, the method calls itself with
        /// `iRetry - 1`, so `iRetry` is the total number of attempts. After the last one it throws.
        /// A failure while writing the contents is wrapped and thrown, and the file stays
        /// registered.
        /// </summary>
        protected string writeTempFile(string pContents, string pExtension, int iRetry)
        {
            string result = string.Empty;
            try
            {
                var dummy = GetTempFileName();
                result = ChangeExtension(dummy, pExtension);
                File.Move(dummy,result);
                _lstCreatedFiles.Add(result);
            }
            catch (Exception e)
            {
                if (iRetry > 1)
                {
                    return writeTempFile(pContents, pExtension, iRetry - 1);
                }
                throw new Exception("Failed to create Temp File, retrying didn't help.", e);
            }

            Exception lastException = null;
            StreamWriter objWriter = null;
            try
            {
                objWriter = File.CreateText(result);
                objWriter.Write(pContents);
            }
            catch (Exception e)
            {
                lastException = e;
            }
            finally
            {
                if (objWriter != null)
                {
                    objWriter.Close();
                    objWriter.Dispose();
                }
            }

            if (lastException != null)
            {
                throw new Exception("Failed to write to temp File", lastException);
            }

            return result;
        }

        /// <summary>
        /// Throws if `pName` was already added, because this uses `Dictionary.Add`.
        /// </summary>
        protected void addEnvVar(string pName, string pValue)
        {
            _dicEnvVars.Add(pName, pValue);
        }

        protected enum ProxyMethods
        {
            None,
            SOCKS4,
            SOCKS5,
            HTTP,
            TELNET,
            LOCAL
        }
        /// <summary>
        /// Used only when `WriteBatFile` is false. The empty default means subclasses using that
        /// mode must override it.
        /// </summary>
        protected virtual string ConnectionScriptPath { get { return string.Empty; } }
        protected abstract void setProxy(string pProxyHost, int pProxyPort, string pProxyUser, string pProxyPass,
            ProxyMethods pProxyMethod, ProxyAuthMethod pProxyAuthMethod);


        /// <summary>
        /// Works out the proxy settings for the tunnel, then always calls `setProxy`, even when
        /// there is no proxy. With no proxy, or when the auth method is `Error` or `UnknownServer`,
        /// the subclass gets an empty host, port 8080, method `None` and empty credentials.
        /// </summary>
        private void handleProxy()
        {
            int port = SyncInfo.STunnelPort;
            string host = SyncInfo.STunnelHostname;
            WebProxy proxy = SyncInfo.STunnelProxy;

            string proxyHost = string.Empty;
            int proxyPort = 8080;
            ProxyMethods proxyMethod = ProxyMethods.None;
            string proxyUser = string.Empty;
            string proxyPass = string.Empty;
            ProxyAuthMethod proxyAuthMethod = ProxyAuthMethod.NoAuth;

            if (proxy != null)
            {
                proxyAuthMethod = ProxyManager.getAuthMethod(proxy, host, port);
                log.Info("Proxy Auth method: " + proxyAuthMethod.ToString());
                if (proxyAuthMethod == ProxyAuthMethod.Error || proxyAuthMethod == ProxyAuthMethod.UnknownServer)
                {
                    log.Debug("Failed to detect proxy Auth Method.. Trying direct connection.");
                }
                else
                {
                    proxyHost = proxy.Address.Host;
                    proxyPort = proxy.Address.Port;
                    // Credentials are passed on only if they are a `NetworkCredential` with both a
                    // user name and a password. Otherwise the user and password stay empty.
                    if (proxy.Credentials != null)
                    {
                        NetworkCredential cred = proxy.Credentials as NetworkCredential;
                        if (cred != null && !string.IsNullOrEmpty(cred.UserName) && !string.IsNullOrEmpty(cred.Password))
                        {
                            proxyUser = cred.UserName;
                            proxyPass = cred.Password;
                        }
                        else
                        {
                            log.Error(
                                $"ProxyCredentials {proxy.Credentials.ToString()} for the given {proxy.Address.ToString()} proxy were not of type NetworkCredential: can't get password/username!!");
                        }
                    }
                    // HTTP and HTTPS proxies become `LOCAL` when the auth method is `System`, and
                    // `HTTP` otherwise. Any other scheme is reported and keeps `None`, but its
                    // host and port are still passed.
                    if (proxy.Address.Scheme.Equals(Uri.UriSchemeHttp) || proxy.Address.Scheme.Equals(Uri.UriSchemeHttps))
                    {
                        if (proxyAuthMethod == ProxyAuthMethod.System)
                        {
                            proxyMethod = ProxyMethods.LOCAL;
                        }
                        else
                        {
                            proxyMethod = ProxyMethods.HTTP;
                        }
                    }
                    else
                    {
                        Singleton<ErrorReportManager>.Instance.Report(LogCode.PROXY_NOT_SUPPORTED_ERROR,
                            $"Proxy {proxy.Address.ToString()} not supported: Not an HTTP Proxy. Scheme = {proxy.Address.Scheme}");
                    }
                }
            }
            setProxy(proxyHost, proxyPort, proxyUser, proxyPass, proxyMethod, proxyAuthMethod);
        }

        protected abstract string ConnectionScript { get; }

        protected abstract void handleEnvarArgs();

        /// <summary>
        /// Process ids that `cleanup` tries to close. A null value skips that step.
        /// </summary>
        protected abstract uint[] ChildProcesses { get; }

        public abstract bool getChildProcesses(int pid);

        public abstract string RemoteRoot { get; }
    }
}
