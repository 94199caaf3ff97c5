/*
 * Mounts an encrypted directory as a drive by running an encfs-wrapper helper, with DataLocation
 * holding the encrypted data and MountPoint the directory where the decrypted view appears.
 * create() starts the wrapper through initDrive and feeds it fixed answers on stdin, while open()
 * starts it through startProcess with unmount_Completed as its exit handler. Both pass the key and
 * the chosen encfs binary as environment variables, then poll Mounted once a second for up to 30
 * seconds. close() marks the unmount as expected and force-unmounts, so the shared exit handler
 * only removes the mount directory; an exit that was not expected after a confirmed mount instead
 * stops unison processes, force-unmounts and calls open() again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

using BelnoZo.Business;
using BelnoZo.Business.VirtualDrive;
using IO.Filesystem;

using Logging;

namespace BelnoZo.Business.VirtualDrive.EncFS
{
    using Directory = System.IO.Directory;

    public class vDrive : IvDrive
    {
        /// <summary>
        /// Encryption defaults to on; the property simply stores whatever is assigned.
        /// </summary>
        private bool _blnEncrypted = true;

        private string _strMountPoint;
        private string _strDataLocation;
        private string _strLabel;
        private string _strKey;
        private bool _blnReadOnly;
        /// <summary>
        /// Together with _blnMountConfirmed this decides in unmount_Completed whether an exit is a
        /// normal close or a crash that triggers a remount; open() clears both before starting the
        /// wrapper and sets the second only once Mounted reports true.
        /// </summary>
        private bool _blnUnmountExpected;
        private bool _blnMountConfirmed;
        private string _strIconPath;
        private string _strGetPassPath;
        private readonly string _strEncFSLocationSnowLeopard;
        private readonly string _strVolumePath;
        /// <summary>
        /// Upper bound for the mount polling loops in create() and open(); they sleep 1000 ms per
        /// round, so 30 seconds allows 30 polls.
        /// </summary>
        private TimeSpan _timeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Static, so the permission fix on the mount root runs once per process for all instances;
        /// it stays false if SetMountDirPermissions throws, which lets the next constructor try
        /// again.
        /// </summary>
        private static bool _blnCorrectPermissions;

        readonly Process _objEncfs;

        private readonly IFilesystem filesystem;

        private ILog log = LogManager.GetClassLogger(typeof(vDrive));
        /// <summary>
        /// Used when Version is anything other than "1.x"; the "1.x" case uses the encfs bundled in
        /// the resources instead.
        /// </summary>
        private readonly string _strEncFSLocation = "/usr/local/bin/encfs-2.0/encfs";
        public vDrive(IFilesystem filesystem)
        {
            this.filesystem = filesystem;
            _strIconPath = filesystem.GetFilePathFromResources("AppIcon.icns");
            _strGetPassPath = filesystem.GetFilePathFromResources("getpass.sh");
            _strEncFSLocationSnowLeopard = filesystem.GetFilePathFromResources(
                "encfs/leopard/encfs");
            _strVolumePath = filesystem.GetMountDir();

            try
            {
                // Failures creating the mount root or running chmod are reported, not thrown, so
                // the instance is still built; create() and open() retry SetMountDirPermissions if
                // creating a mount directory fails later.
                if (!_blnCorrectPermissions)
                {
                    if (!Directory.Exists(_strVolumePath))
                    {
                        Directory.CreateDirectory(_strVolumePath);
                    }

                    SetMountDirPermissions();
                }
            }
            catch (Exception e)
            {
                ErrorHandling.LogCode intLogCode
                        = ErrorHandling.LogCode.EncFSDriveFailedToSetCorrectPermissions;
                string strMessage = string.Format("Failed to create, or set correct permisisons to {0}. This should only cause problems on a Snow Leopard (or higher) system.",
                    filesystem.GetMountDir());

                DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                    intLogCode, strMessage, e);
            }
        }

        /// <summary>
        /// Path to the getpass.sh resource, given to encfs as --extpass and, in open(), also as the
        /// extPass variable.
        /// </summary>
        private string PassPath { get { return _strGetPassPath; } }

        public vDriveType vDriveType { get { return vDriveType.EncFS; } }

        public long Size
        {
            get
            {
                // An unmounted drive returns -1 without starting a process.
                if (!Mounted) return -1;

                string strSize = String.Empty;
                // sh receives the mount point as $1, so the path is not spliced into the script
                // text; du -sk prints the size in kilobytes and cut keeps the number, which is
                // later scaled by 1024, so an output of 12 gives 12288 bytes.
                ProcessStartInfo objInfo = new ProcessStartInfo("/bin/sh", string.Format("-c \"du -sk \\\"$1\\\" | cut -f1\" sh {0}", QuoteArgument(MountPoint)));
                objInfo.RedirectStandardOutput = true;
                objInfo.UseShellExecute = false;

                using (Process objProcess = new Process { StartInfo = objInfo })
                {
                    objProcess.Exited += (sender, e) => { };
                    objProcess.EnableRaisingEvents = true;
                    // The process is started here, once.
                    objProcess.Start();
                    // Only the first output line is read, which holds the single du total.
                    strSize = objProcess.StandardOutput.ReadLine();
                    objProcess.WaitForExit();
                }
                long lngSize = -1;
                if (!long.TryParse(strSize, out lngSize))
                {
                    lngSize = -1;
                }
                return lngSize * 1024;
            }
        }
        public bool Locked
        {
            get { return (false); }
        }
        /// <summary>
        /// Asks Utilities.Drive.IsMounted about this data and mount directory pair, so the answer
        /// follows any change open() makes to the mount point.
        /// </summary>
        public bool Mounted
        {
            get { return Utilities.Drive.IsMounted(_strDataLocation, _strMountPoint); }
        }
        public bool Corrupted
        {
            get { return (false); }
        }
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
            get { return (_strLabel); }
            set { _strLabel = value; }
        }
        public string Key
        {
            get { return (_strKey); }
            set { _strKey = value; }
        }
        public bool ReadOnly
        {
            get { return (_blnReadOnly); }
            set { _blnReadOnly = value; }
        }
        public bool Encrypted
        {
            get { return _blnEncrypted; }
            set { _blnEncrypted = value; }
        }
        public string Version { get; set; }

        public System.Net.ICredentials Credentials { set { } }

        /// <summary>
        /// Starts encfs-wrapper in foreground mode (-f) with the external password program, the
        /// data and mount directories and FUSE options for volume name and icon, then writes a
        /// fixed series of answers to its stdin with 10 ms pauses. It returns true once the answers
        /// are written, not when the drive mounts, which create() checks by polling Mounted. Any
        /// exception while starting or writing is reported and gives false.
        /// </summary>
        private bool initDrive(Dictionary<string, string> dicEnvVars)
        {
            try
            {
                ProcessStartInfo objInfo = new ProcessStartInfo(filesystem.GetFilePathFromResources("./encfs-wrapper"),
                            string.Format("-f {0} {1} {2} -- -o \"local\" -o \"allow_other\" -o {3} -o {4}",
                            QuoteArgument("--extpass=" + PassPath), QuoteArgument(_strDataLocation), QuoteArgument(_strMountPoint),
                            QuoteArgument("volname=" + EscapeFuseOption(_strLabel)), QuoteArgument("volicon=" + EscapeFuseOption(_strIconPath))));
                objInfo.UseShellExecute = false;
                objInfo.RedirectStandardInput = true;

                log.Debug("Calling: " + objInfo.FileName + " " + objInfo.Arguments);

                // The key and encfs location are added to the child's environment; Add throws on a
                // name the environment already holds, which ends in the catch and a false result.
                foreach (KeyValuePair<string, string> kp in dicEnvVars)
                {
                    objInfo.EnvironmentVariables.Add(kp.Key, kp.Value);
                }
                Process p = Process.Start(objInfo);
                // The answers go out in this fixed order and count; changing either changes what
                // the wrapper receives for each of its prompts.
                p.StandardInput.WriteLine("x");
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(10));
                p.StandardInput.WriteLine("1");
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(10));
                p.StandardInput.WriteLine("256");
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(10));
                p.StandardInput.WriteLine("4096");
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(10));
                p.StandardInput.WriteLine("2");
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(10));
                p.StandardInput.WriteLine("y");
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(10));
                p.StandardInput.WriteLine("y");
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(10));
                p.StandardInput.WriteLine("n");
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(10));
                p.StandardInput.WriteLine("n");
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(10));
                p.StandardInput.WriteLine("8");
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(10));
                p.StandardInput.WriteLine("y");
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(10));
                log.Debug("Init complete");
                return (true);
            }
            catch (Exception ebx)
            {
                DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                    ErrorHandling.LogCode.VirtualDriveUnknownError,
                    "Failed to init encfs drive", ebx);
                return (false);
            }
        }
        /// <summary>
        /// Runs chmod -N to strip the access control list from the mount root and then chmod 777 to
        /// grant read, write and search to everyone, waiting for each command. The static flag is
        /// set only after both commands have run.
        /// </summary>
        private void SetMountDirPermissions()
        {
            Process objProcess = Process.Start(new ProcessStartInfo("chmod", "-N " + QuoteArgument(_strVolumePath)) { UseShellExecute = false });
            objProcess.WaitForExit();

            objProcess = Process.Start(new ProcessStartInfo("chmod", "777 " + QuoteArgument(_strVolumePath)) { UseShellExecute = false });
            objProcess.WaitForExit();

            _blnCorrectPermissions = true;
        }
        /// <summary>
        /// Wraps a value in double quotes for a process argument string: a run of backslashes is
        /// kept unless a quote or the closing quote follows, in which case it is doubled, and an
        /// inner quote gets one more backslash. For a\"b the result is "a\\\"b", for x\ it is
        /// "x\\", and null gives an empty quoted string.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
        /// <summary>
        /// Escapes backslashes and then commas for use inside one FUSE -o option, where a comma
        /// would start a new option; My,Drive becomes My\,Drive. Backslashes go first so the ones
        /// added before commas are not doubled.
        /// </summary>
        private static string EscapeFuseOption(string value)
        {
            return (value ?? string.Empty).Replace("\\", "\\\\").Replace(",", "\\,");
        }
        /// <summary>
        /// Prepares a new encrypted drive: checks the label, makes sure the data and mount
        /// directories exist, runs initDrive with the key and encfs binary, and waits for the
        /// mount. A failed mount directory creation is retried once after SetMountDirPermissions.
        /// </summary>
        public bool create()
        {
            Console.WriteLine("Creating Fileserver " + _strLabel);
            log.Info(string.Format("Creating Fileserver {0}.", _strLabel));
            if (string.IsNullOrEmpty(_strLabel))
            {
                DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                    ErrorHandling.LogCode.VirtualDriveFailedToCreate,
                    "Failed to create vDrive: The Label is empty.");
                return false;
            }
            if (!Directory.Exists(_strDataLocation))
            {
                try
                {
                    Directory.CreateDirectory(_strDataLocation);
                }
                catch (Exception ex)
                {
                    DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                        ErrorHandling.LogCode.VirtualDriveFailedToCreate,
                        "Failed to create vDrive: Creating the Data Directory failed.", ex);
                    Console.WriteLine("Failed to create vDrive: Creating the Data Directory failed.");
                    return false;
                }
            }
            try
            {
                Directory.CreateDirectory(_strMountPoint);
            }
            catch (Exception)
            {
                try
                {
                    SetMountDirPermissions();
                    Directory.CreateDirectory(_strMountPoint);
                }
                catch (Exception ex)
                {
                    DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                        ErrorHandling.LogCode.VirtualDriveFailedToCreate,
                        "Failed to create vDrive: Creating the Mount Directory failed.", ex);
                    Console.WriteLine("Failed to create vDrive: Creating the Mount Directory failed.");
                    return false;
                }
            }

            // The key reaches the child process as the userpwd environment variable, not as a
            // command-line argument.
            Dictionary<String, String> envVars = new Dictionary<string, string>();
            envVars["userpwd"] = Key;

            // An unset Version is stored back as "1.x", so later open() calls pick the bundled
            // encfs too.
            if (string.IsNullOrEmpty(Version))
            {
                Version = "1.x";
            }
            bool blnResult = true;

            _blnUnmountExpected = false;
            {
                if (Version.Equals("1.x"))
                {
                    log.Info("Using legacy encfs 1.x version");
                    envVars.Add("EncFSLocation", Path.GetFullPath(
                        _strEncFSLocationSnowLeopard));
                }
                else
                {
                    log.Info("Using Encfs 2.0");
                    envVars.Add("EncFSLocation", Path.GetFullPath(_strEncFSLocation));
                }
                // create() stops here if the wrapper could not be started or fed its answers.
                blnResult = initDrive(envVars);
                if (!blnResult) return false;
                 
                int totalsleep = 0;
                // Polls once a second; with the 30 second timeout, a drive that never mounts makes
                // create() report and return false after about 30 seconds.
                while (!Mounted && totalsleep < _timeout.TotalMilliseconds)
                {
                    System.Threading.Thread.Sleep(1000);
                    totalsleep += 1000;
                    if (Mounted)
                    {
                        blnResult = true;
                    }
                }
                if (!Mounted)
                {
                    blnResult = false;

                    log.Error("Unable to mount, encfs not properly installed?");
                    DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                        ErrorHandling.LogCode.VirtualDriveMountFailed,
                        "Failed to mount the Workspace, EncFS installed?, can also happen if the mounting was very slow.");
                }
            }

            return (blnResult);
        }
        /// <summary>
        /// Mounts an existing encrypted directory; a missing data directory is reported and handed
        /// to create(), whose result open() returns.
        /// </summary>
        public bool open()
        {
            Console.WriteLine(string.Format("VirtualDrive.EncFS: Opening Fileserver {0}.", _strLabel));
            log.Info(string.Format("Opening Fileserver {0}.", _strLabel));
            if (!Directory.Exists(_strDataLocation))
            {
                Console.WriteLine("Failed to open vDrive: The Data Directory doesn't exist! Create the vDrive before opening it.");
                log.Error("Failed to open vDrive: The Data Directory doesn't exist! Create the vDrive before opening it.");
                DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                        ErrorHandling.LogCode.VirtualDriveFailedToOpen,
                        "Failed to open vDrive: The Data Directory doesn't exist! Create the vDrive before opening it.");

                return (create());
            }

            // Picks a usable mount directory: an existing one with this drive already mounted ends
            // open() with true, an empty one is reused, and a non-empty one is replaced by the
            // original path plus -1, -2 and so on. For M non-empty and M-1 non-empty, the drive
            // ends up at M-2. The chosen path is kept in _strMountPoint, so later calls use it.
            string mount = _strMountPoint;
            int i = 1;
            while (Directory.Exists(_strMountPoint))
            {
                if (Directory.Exists(_strMountPoint))
                {
                    Console.WriteLine("MountPoint already exists");
                    log.Info("MountPoint already exists");
                    if (Mounted)
                    {
                        return (true);
                    }
                    else
                    {
                        //Let EncFS mount if dir is empty
                        String[] files = Directory.GetFiles(_strMountPoint);
                        String[] folders = Directory.GetDirectories(_strMountPoint);
                        if (files.Length != 0 || folders.Length != 0)
                        {
                            Console.WriteLine("Directory is not empty, attempt to mount on different directory");
                            log.Info("Directory is not empty, attempt to mount on different directory");
                            _strMountPoint = mount + "-" + i;
                            i++;
                        }
                        else
                        {
                            Console.WriteLine("Directory is empty, continue mounting");
                            log.Info("Directory is empty, continue mounting");
                            break;
                        }
                    }
                }
            }
            try
            {
                // Creation is skipped for a reused empty directory; on failure the permission fix
                // runs and creation is tried once more.
                if (!Directory.Exists(_strMountPoint))
                {
                    Directory.CreateDirectory(_strMountPoint);
                }
            }
            catch (Exception)
            {
                try
                {
                    SetMountDirPermissions();
                    if (!Directory.Exists(_strMountPoint))
                    {
                        Directory.CreateDirectory(_strMountPoint);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed to create vDrive: Failed to create the Mount Directory.");
                    DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                        ErrorHandling.LogCode.VirtualDriveFailedToOpen,
                        "Failed to create vDrive: Failed to create the Mount Directory.", ex);
                    return false;
                }
            }

            // Unlike create(), open() also passes the password program path as extPass.
            Dictionary<String, String> envVars = new Dictionary<string, string>();
            envVars["userpwd"] = Key;
            envVars.Add("extPass", PassPath);

            if (string.IsNullOrEmpty(Version))
            {
                Version = "1.x";
            }
            if (Version.Equals("1.x"))
            {
                log.Info("Using legacy encfs 1.x version");
                envVars.Add("EncFSLocation", Path.GetFullPath(
                    _strEncFSLocationSnowLeopard));
            }
            else
            {
                log.Info("Using Encfs 2.0");
                envVars.Add("EncFSLocation", Path.GetFullPath(_strEncFSLocation));
            }

            bool blnResult = true;
            _blnUnmountExpected = false;
            // Clearing both flags means that if the wrapper exits during this attempt, before the
            // mount is confirmed, unmount_Completed only removes the mount directory.
            _blnMountConfirmed = false;
            {
                // Runs asynchronously as the main process, so stdout and stderr stay redirected
                // and the log thread runs. Its exit goes to unmount_Completed, which remounts when
                // the exit was not expected and the mount had been confirmed.
                blnResult = startProcess(
                    filesystem.GetFilePathFromResources("./encfs-wrapper"),
                    string.Format(
                        "-f {0} {1} {2} -- -o \"local\" -o {3} -o {4} {5} -o \"allow_other\"",
                        QuoteArgument("--extpass=" + PassPath), QuoteArgument(_strDataLocation), QuoteArgument(_strMountPoint),
                        QuoteArgument("volname=" + EscapeFuseOption(_strLabel)), QuoteArgument("volicon=" + EscapeFuseOption(_strIconPath)),
                        _blnReadOnly ? "\"-r\"" : string.Empty),
                    envVars, true, unmount_Completed, true);
                // A true result only means the wrapper started; the poll below is what confirms
                // the mount.
                log.Debug("encfs-wrapper started");
                if (!blnResult) return false;

                int totalsleep = 0;
                while (!Mounted && totalsleep < _timeout.TotalMilliseconds)
                {
                    System.Threading.Thread.Sleep(1000);
                    totalsleep += 1000;
                    if (Mounted)
                    {
                        blnResult = true;
                    }
                }
                if (!Mounted)
                {
                    blnResult = false;

                    Console.WriteLine("Unable to mount, encfs not properly installed?");
                    log.Error("Unable to mount, encfs not properly installed?");
                    DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                        ErrorHandling.LogCode.VirtualDriveMountFailed,
                        "Failed to mount the Workspace, EncFS installed?, can also happen if the mounting was very slow.");
                }
                // Only a mount seen within the timeout arms the remount in unmount_Completed.
                _blnMountConfirmed = blnResult;
            }

            return blnResult;
        }
        /// <summary>
        /// Setting _blnUnmountExpected first makes unmount_Completed treat both the wrapper's exit
        /// and the umount exit as a normal close and delete the mount directory instead of
        /// remounting. umount -f runs synchronously, and close() returns whether it could be
        /// started, not its exit status.
        /// </summary>
        public bool close()
        {
            log.Info(string.Format("Closing Fileserver {0}.", _strLabel));
            _blnUnmountExpected = true;

            if (_objEncfs != null)
            {
                _objEncfs.Kill();
            }
            return (startProcess("umount", string.Format("-f {0}", QuoteArgument(_strMountPoint)), null, false, unmount_Completed));
        }
        /// <summary>
        /// Deletes the encrypted data recursively, then the mount directory, which Directory.Delete
        /// without the recursive flag removes only when empty. The result is true only when each
        /// step succeeded or had nothing to do.
        /// </summary>
        public bool destroy()
        {
            log.Info(string.Format("Destroying Fileserver {0}.", _strLabel));
            bool blnDataLocationDestroyed = true;

            if (Directory.Exists(_strDataLocation))
            {
                try
                {
                    Directory.Delete(_strDataLocation, true);
                }
                catch (Exception ex)
                {
                    DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                        ErrorHandling.LogCode.VirtualDriveFailedToDestroy,
                        "Failed to destroy EncFS vDrive: Failed to delete the Data Directory.", ex);
                    log.Error(ex.Message);
                    log.Error("Failed to destroy EncFS vDrive: Failed to delete the Data Directory.");

                    blnDataLocationDestroyed = false;
                }
            }

            //Overwriting mountpoint with label if it was the volume directory
            if (_strVolumePath.Equals(_strMountPoint))
            {
                // When the mount point was the mount root itself, it is replaced by the root
                // followed directly by the label, so the root is never deleted here; the new value
                // stays in _strMountPoint.
                _strMountPoint = _strVolumePath + Label;
            }

            bool blnMountPointDestroyed = true;

            if (Directory.Exists(_strMountPoint) && !_strVolumePath.Equals(_strMountPoint))
            {
                try
                {
                    Directory.Delete(_strMountPoint);
                }
                catch (Exception ex)
                {
                    DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                        ErrorHandling.LogCode.VirtualDriveFailedToClose,
                        "Failed to destroy EncFS vDrive: Failed to destroy the Mount Directory.", ex);
                    log.Error(ex.Message);
                    log.Error("Failed to destroy EncFS vDrive: Failed to destroy the Mount Directory.");
                    blnMountPointDestroyed = false;
                }
            }

            return blnDataLocationDestroyed && blnMountPointDestroyed;
        }
        /// <summary>
        /// Shorthand for a process that is not the main wrapper: no stream redirection and no
        /// output logging.
        /// </summary>
        public bool startProcess(
            string pFileName, string pArgs, Dictionary<string, string> pEnvVars, bool pAsync, EventHandler exitHandler)
        {
            return startProcess(pFileName, pArgs, pEnvVars, pAsync, exitHandler, false);
        }
        /// <summary>
        /// Starts pFileName with pArgs and the extra environment variables, returning true once the
        /// process has started, whatever its exit status. First the working directory of the whole
        /// application is switched to the entry assembly's folder, and it stays there afterwards,
        /// so relative paths in later calls resolve against it. With pAsync false it blocks until
        /// exit; start failures are reported and give false.
        /// </summary>
        public bool startProcess(
            string pFileName, string pArgs, Dictionary<string, string> pEnvVars, bool pAsync, EventHandler exitHandler, bool mainProcess)
        {
            log.Info(string.Format("Starting Process: {0} {1}", pFileName, pArgs));

            Console.WriteLine("Command: {0} {1}", pFileName, pArgs);
            string cwd = Directory.GetCurrentDirectory();
            Console.WriteLine(String.Format("vDrive.cs: Current Directory was: {0}", cwd));
            string path = System.Reflection.Assembly.GetEntryAssembly().Location;
            Console.WriteLine(String.Format("vDrive.cs: Assembly location: {0}", path));
            string pathDir = Path.GetDirectoryName(path);

            if (!String.IsNullOrEmpty(pathDir))
            {
                log.Info(String.Format("VDrive StartProcess Current Working Directory: {0}", pathDir));
                Console.WriteLine(String.Format("VDrive StartProcess Current Working Directory: {0}", pathDir));
                Directory.SetCurrentDirectory(pathDir);
            }
            
            try
            {
                ProcessStartInfo objInfo = new ProcessStartInfo(pFileName, pArgs);
                // The main wrapper gets redirected stderr and stdin; stderr is logged line by line
                // further down.
                if (mainProcess)
                {
                    objInfo.RedirectStandardError = true;
                    objInfo.RedirectStandardInput = true;
                }

                objInfo.UseShellExecute = false;

                if (pEnvVars != null)
                {
                    foreach (string strKey in pEnvVars.Keys)
                    {
                        objInfo.EnvironmentVariables.Add(strKey, pEnvVars[strKey]);
                    }
                }

                Process objProcess = Process.Start(objInfo);

                // Exited is raised only with EnableRaisingEvents on; without a caller handler, an
                // empty one is attached.
                if (exitHandler != null)
                {
                    objProcess.EnableRaisingEvents = true;
                    objProcess.Exited += exitHandler;
                }
                else
                {
                    objProcess.Exited += (sender, e) => { };
                    objProcess.EnableRaisingEvents = true;
                }
                if (mainProcess)
                {
                    // Nonblank stderr lines from the wrapper are logged at debug level as they
                    // arrive, while outputHandler runs on its own thread for stdout.
                    objProcess.ErrorDataReceived += (sender, e) => { if (!string.IsNullOrWhiteSpace(e.Data)) log.Debug("encfs-wrapper: " + e.Data); };
                    objProcess.BeginErrorReadLine();
                    new System.Threading.Thread(new System.Threading.ThreadStart(outputHandler(objProcess))).Start();
                }

                if (!pAsync)
                {
                    objProcess.WaitForExit();
                }

                return (true);
            }
            catch (Exception ex)
            {
                DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                        ErrorHandling.LogCode.VirtualDriveUnknownError,
                        string.Format("Failed to start process {0} {1}", pFileName, pArgs), ex);

                return (false);
            }
        }

        /// <summary>
        /// Returns a loop for a background thread that logs nonblank stdout lines until the process
        /// exits, pausing 10 ms between reads; any exception ends the loop silently.
        /// </summary>
        private System.Action outputHandler(Process p)
        {
            return () =>
            {
                try
                {
                    while (p != null && !p.HasExited && p.StandardOutput != null)
                    {
                        string s = p.StandardOutput.ReadLine();
                        if (!string.IsNullOrWhiteSpace(s))
                        {
                            log.Debug("encfs-wrapper: " + s);
                        }
                        System.Threading.Thread.Sleep(10);
                    }
                }
                catch {}
            }; 
        }

        /// <summary>
        /// Exit handler for the wrapper started in open() and for umount in close(), so it runs on
        /// a process-event thread and can run twice for one close.
        /// </summary>
        private void unmount_Completed(object sender, EventArgs e)
        {
            // Without a mount point nothing can be unmounted or removed, so the handler only logs.
            if (string.IsNullOrEmpty(_strMountPoint))
            {
                log.Error("Mountpoint didn't exist!");
                return;
            }
            if (!_blnUnmountExpected && _blnMountConfirmed)
            {
                DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.VirtualDriveUnexpectedUnmount,
                    "EncFS drive was unexpectedly unmounted. Either the user ejected, or EncFS/MacFuse crashed.");

                // Unison processes are stopped by these three exact names before the forced
                // unmount; ones under other names keep running.
                startProcess("killall", "unison-2.48.3", null, false, null);
                startProcess("killall", "unison-2.37.5", null, false, null);
                startProcess("killall", "unison-2.40.61", null, false, null);

                startProcess("umount", "-f " + QuoteArgument(_strMountPoint), null, false, null);

                // open() sets _blnUnmountExpected back to false and hooks this handler again, so
                // every unexpected exit after a confirmed mount triggers another remount.
                open();
            }
            else
            {
                try
                {
                    // Without the recursive flag, the mount directory is removed only when empty;
                    // failures, such as a directory still holding files, are reported.
                    if (Directory.Exists(_strMountPoint))
                    {
                        Directory.Delete(_strMountPoint);
                    }
                }
                catch (Exception esex)
                {
                    DaldeNor.Singleton<ErrorHandling.ErrorReportManager>.Instance.Report(
                        ErrorHandling.LogCode.VirtualDriveFailedToClose,
                        "Failed to close vDrive: Failed to delete the Mount Directory.", esex);
                }
            }
        }

        public bool dataLocationExists()
        {
            return Directory.Exists(_strDataLocation);
        }

        /// <summary>
        /// The setter treats the value as a resource name and stores the resolved path, so the
        /// getter returns a different string from the one assigned; this path is passed as the
        /// volicon FUSE option.
        /// </summary>
        public string IconPath
        {
            get { return _strIconPath; }
            set { _strIconPath = filesystem.GetFilePathFromResources(value); }
        }
    }
}
