/*
 * Manages one encrypted sparse disk image on macOS by running command-line tools. create and open
 * build hdiutil commands with HdiUtilCmdBuilder and pass the key on standard input through
 * ExecuteCommand, whose captured output decides success. After an attach, open also copies a
 * volume icon, renames the volume when its label differs, turns on Spotlight indexing and starts a
 * monitor process, which close kills before running hdiutil. The constructor prepares the shared
 * mount directory. The DataLocation setter appends .sparseimage when it is missing, and create
 * strips it again before handing the path to hdiutil.
 */
#region using
using ErrorHandling;
using IO.Filesystem;
using Logging;
using DaldeNor;
using Utilities;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

#endregion 
namespace BelnoZo.Business.VirtualDrive.SparseForMac
{
    public class vDrive : IvDrive, IResizableVDrive, ICompactableVdrive
    {
        #region Fields and properties
        /// <summary>
        /// Monitor started after each attach, which close kills. It is null when open has not run
        /// or the monitor failed to start.
        /// </summary>
        Process _AutoEjectProcess;
        private readonly ILog log = Logging.LogManager.GetClassLogger(typeof(vDrive));
        /// <summary>
        /// Shared mount root from the filesystem service. destroy compares MountPoint against it,
        /// and indexing appends Label to it.
        /// </summary>
        private readonly string _volumePath;
        private static bool _hasCorrectPermissions;
        private readonly IFilesystem filesystem;
        /// <summary>
        /// Passed as skip to AddOption(Verbose), so the verbose flag is left out of every command
        /// while this is true.
        /// </summary>
        private readonly bool _hdiUtilSkipVerbose = true;
        private readonly string _fileExtention = ".sparseimage";

        public string MountPoint { get; set; } = "";

        public string Label { get; set; } = "";

        public string Key { get; set; } = "";

        public string Version { get; set; } = "";

        public bool Encrypted { get; set; } = true;

        public string IconPath { get; set; } = "";

        /// <summary>
        /// Measured with du -sk on the mount point: the first tab-separated field of the first
        /// output line counts kilobytes and is multiplied by 1024, so 2048&lt;tab&gt;/Volumes/Vault
        /// gives 2097152 bytes. An unmounted drive returns -1.
        /// </summary>
        public long Size
        {
            get
            {
                if (!Mounted)
                {
                    return -1;
                }

                String sizeStr = String.Empty;

                var psi = new ProcessStartInfo("du", $"-sk \"{MountPoint}\"") { RedirectStandardOutput = true, UseShellExecute = false };
                using (var process = new Process { StartInfo = psi })
                {
                    process.Exited += (sender, e) => { };
                    process.EnableRaisingEvents = true;
                    // The process is started here, once.
                    process.Start();
                    // Read before WaitForExit so the redirected pipe is drained. A null line
                    // leaves sizeStr null, which TryParse rejects.
                    sizeStr = process.StandardOutput.ReadLine()?.Split('\t')[0];
                    process.WaitForExit();
                }

                long length = -1;
                if (!long.TryParse(sizeStr, out length))
                {
                    length = -1;
                }
                return length * 1024;
            }
        }

        public bool Locked => false;

        public bool Corrupted => false;

        public bool Mounted
        {
            get
            {
                return Drive.IsMounted(DataLocation, MountPoint);
            }
        }

        string _strDataLocation = "";
        public string DataLocation
        {
            get
            {
                return _strDataLocation;
            }

            // Appends the suffix when it is missing, using an ordinal, case-sensitive test: /v/a
            // becomes /v/a.sparseimage, while /v/a.SPARSEIMAGE becomes
            // /v/a.SPARSEIMAGE.sparseimage.
            set
            {
                if (!value.EndsWith(_fileExtention, StringComparison.Ordinal)) 
                {
                    value += _fileExtention;
                }
                _strDataLocation = value;
            }
        }

        public vDriveType vDriveType
        {
            get
            {
                return BelnoZo.Business.vDriveType.SPARSE_FOR_MAC;
            }
        }

        public bool ReadOnly
        {
            get;
            set;
        }

        public ICredentials Credentials
        {
            set
            {
            }
        }
#endregion
        
        #region Constructor
        /// <summary>
        /// Creates the mount root if it is absent and opens its permissions. Any failure, including
        /// one from starting chmod, is reported, and the object is still constructed.
        /// </summary>
        public vDrive(IFilesystem filesystem)
        {
            this.filesystem = filesystem;

            _volumePath = filesystem.GetMountDir();
            try
            {
                if (!System.IO.Directory.Exists(_volumePath))
                {
                    System.IO.Directory.CreateDirectory(_volumePath);
                }
                SetMountDirPermissions();
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.PERMI_DENIED_CREATE_FOLDER, String.Format("Failed to create, or set correct permisisons to {0}. This should only cause problems on a Snow Leopard (or higher) system.", _volumePath), ex);
            }
            
        }
        #endregion

        #region - volume interactions - 
        /// <summary>
        /// Kills the monitor first, then runs the hdiutil command built in CloseUsingHdiutil. The
        /// result is true when that command wrote anything to standard output.
        /// </summary>
        public bool close()
        {
            KillAutoEjectProcess();
              return  CloseUsingHdiutil();
            
        }

        /// <summary>
        /// A failed kill is only logged, so close still goes on to run hdiutil.
        /// </summary>
        private void KillAutoEjectProcess()
        {
            try
            {
                if (_AutoEjectProcess != null) 
                {
                    _AutoEjectProcess.Kill();
                }
                 
            }
            catch (Exception ex) 
            {
                log.Warn(String.Format("Failed to unmount sparse for mac vDrive by killing the sparse-mac-wrapper try to unmount using hdiutil error:{0}", ex.ToString()));
            }
        }

        private bool CloseUsingHdiutil()
        {
            HdiUtilCmdBuilder hdiUtilCmdBuilder = new HdiUtilCmdBuilder();

            hdiUtilCmdBuilder.AddVerb(HdiUtilVerb.Verb.detach).AddVerbVar(MountPoint).AddOption(HduUtilOption.Option.Force);

            return !String.IsNullOrEmpty(StartHdiUtil(hdiUtilCmdBuilder));
        }

        /// <summary>
        /// The checks run in order (required fields, the image's parent directory, the mount point
        /// directory), and the first failure returns false before hdiutil runs.
        /// </summary>
        public bool create()
        {
            if (!AreCreationVariablesValid())
            { 
                return false;
            }

            if (!DoesParentDirectoryExist()) 
            {
                return false;
            }

            if (!TryToCreateMountPointDirectory()) 
            {
                return false;
            }

            // For example, DataLocation /v/a.sparseimage gives /v/a, which is the path handed to
            // hdiutil create without the suffix.
            string dataLocationDirWithoutExtension = Path.GetFileNameWithoutExtension(DataLocation);
            string pathWithoutExtension = string.Format("{0}{1}{2}", new FileInfo(DataLocation).DirectoryName, Path.DirectorySeparatorChar, dataLocationDirWithoutExtension);

            HdiUtilCmdBuilder hdiUtilCmdBuilder = new HdiUtilCmdBuilder();

            // Renders roughly as create "/v/a" -size "250GB" -volname "Label" -type "SPARSE"
            // -encryption "AES-256" -ov -fs "JHFS+" -stdinpass, with Verbose skipped and the key
            // sent on standard input. GetFileNameWithoutExtension drops a dotted suffix from
            // Label, so My.Vault becomes My.
            hdiUtilCmdBuilder.AddVerb(HdiUtilVerb.Verb.create).AddVerbVar(pathWithoutExtension).AddOption(HduUtilOption.Option.Size).AddVar("250GB").
                AddOption(HduUtilOption.Option.VolName).AddVar(Path.GetFileNameWithoutExtension(Label)).
                AddOption(HduUtilOption.Option.Type).AddVar("SPARSE").
                AddOption(HduUtilOption.Option.Encryption).AddVar("AES-256").AddOption(HduUtilOption.Option.Ov).
                AddOption(HduUtilOption.Option.Fs).AddVar("JHFS+").
                AddOption(HduUtilOption.Option.Verbose, _hdiUtilSkipVerbose).AddOption(HduUtilOption.Option.StdInPass).SetPassword
                (new HdiUtilCmdBuilder.Password { Pass = Key, Confirm = true });
            
            return !String.IsNullOrEmpty(StartHdiUtil(hdiUtilCmdBuilder));
        }

        /// <summary>
        /// Reports the first empty field among Label, DataLocation and MountPoint and returns
        /// false; fields after it are not checked.
        /// </summary>
        private bool AreCreationVariablesValid()
        {
            if (String.IsNullOrEmpty(Label))
            {
                ErrorReportManager.Instance.Report(LogCode.VDR_CREATION_FAILED, "Failed to create vDrive: The Label is empty.");
                return false;
            }

            if (String.IsNullOrEmpty(DataLocation))
            {
                ErrorReportManager.Instance.Report(LogCode.VDR_CREATION_FAILED, "Failed to create vDrive: The Data location is empty.");
                return false;
            }
            if (String.IsNullOrEmpty(MountPoint))
            {
                ErrorReportManager.Instance.Report(LogCode.VDR_CREATION_FAILED, "Failed to create vDrive: The Mount point is empty.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the image's parent folder when it is missing. Any exception is reported and
        /// gives false.
        /// </summary>
        private bool DoesParentDirectoryExist()
        {
            try
            {
                DirectoryInfo parent = System.IO.Directory.GetParent(DataLocation);
                if (!parent.Exists)
                {
                    parent.Create();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.ENCOUD_ERR_CREATING_MKDIR, String.Format("The parent directory for image {0} did not exist yet. We attempted to create it, but that failed!", DataLocation), ex);
                return false;
            }
        }

        /// <summary>
        /// Tries one retry. After a failed create, SetMountDirPermissions resets the permissions of
        /// the mount root (_volumePath, not MountPoint), then creation is tried once more.
        /// CreateDirectory succeeds on an existing folder, so an existing mount point passes.
        /// </summary>
        private bool TryToCreateMountPointDirectory()
        {
            try
            {
                System.IO.Directory.CreateDirectory(MountPoint);
            }
            catch (Exception)
            {
                var result = ChangeMountPointDirectoryPermissions();
                if (!result)
                    return false;
                try
                {
                    System.IO.Directory.CreateDirectory(MountPoint);
                }
                catch (Exception ex)
                {
                    ErrorReportManager.Instance.Report(LogCode.VDR_CREATION_FAILED, "Failed to create vDrive: Creating the Mount Directory failed, even after changing the permissions", ex);
                    System.Console.WriteLine("Failed to create vDrive: Creating the Mount Directory failed, even after changing the permissions.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// chmod -N removes the folder's access control list, then 777 gives everyone read, write
        /// and execute, so mount points can be created under it. Exceptions from starting chmod
        /// reach the caller; a nonzero exit status does not.
        /// </summary>
        private void SetMountDirPermissions()
        {
            Process.Start(new ProcessStartInfo("chmod", $"-N '{_volumePath}'") { UseShellExecute = false }).WaitForExit();
            Process.Start(new ProcessStartInfo("chmod", $"777 '{_volumePath}'") { UseShellExecute = false }).WaitForExit();
            _hasCorrectPermissions = true;
        }

        private bool ChangeMountPointDirectoryPermissions()
        {

            try
            {
                SetMountDirPermissions();
                return true;
            }
            catch (Exception ex)
            {
                ErrorReportManager.Instance.Report(LogCode.VDR_CREATION_FAILED, "Failed to create vDrive: Creating the Mount Directory failed, permissions could not be changed.", ex);
                System.Console.WriteLine("Failed to create vDrive: Creating the Mount Directory failed, permissions could not be changed.");
                return false;
            }
        }
        
        public bool dataLocationExists()
        {
            return File.Exists(this.DataLocation);
        }

        /// <summary>
        /// Deletes the image file and the mount point folder, carrying on after a failure and
        /// returning false if either step failed. When MountPoint equals the mount root, it is
        /// first rewritten to root plus Label, and the root itself is never deleted.
        /// Directory.Delete is not recursive here, so a mount point that is not empty fails and is
        /// reported.
        /// </summary>
        public bool destroy()
        {
            log.Info("Destroying Fileserver " + this.Label + ".");

            bool destroyed = true;

            if (File.Exists(this.DataLocation))
            {
                try
                {

                    File.Delete(this.DataLocation);
                }
                catch (Exception ex)
                {
                    ErrorReportManager.Instance.Report(LogCode.VD_EXCEPTION, "Failed to destroy Sparse vDrive: Failed to delete the Sparse image.", ex);
                    destroyed = false;
                }
            }
            if (_volumePath.Equals(this.MountPoint))
            {
                this.MountPoint = _volumePath + this.Label;
            }
            if (System.IO.Directory.Exists(this.MountPoint) && !_volumePath.Equals(this.MountPoint))
            {
                try
                {
                    System.IO.Directory.Delete(this.MountPoint);
                }
                catch (Exception ex)
                {
                    ErrorReportManager.Instance.Report(LogCode.VDR_DESTRUCT_FAILED, "Failed to destroy Sparse vDrive: Failed to destroy the Mount Directory.", ex);
                    destroyed = false;
                }
            }


            return destroyed;
        }


        /// <summary>
        /// Creates the image first when the file is missing; whatever create returns, the attach
        /// runs next.
        /// </summary>
        public bool open()
        {
            CheckIfDriveExistsIfNotCreateOne();

            return OpenUsingAttach();

        }

        public bool OpenUsingAttach()
        {
          HdiUtilCmdBuilder  hdiUtilCmdBuilder = new HdiUtilCmdBuilder();

            // Renders as attach "image" -mountpoint "mp" -encryption "AES-256" -mount "required"
            // -stdinpass, with the key sent on standard input.
            hdiUtilCmdBuilder.AddVerb(HdiUtilVerb.Verb.attach).AddVerbVar(DataLocation).AddOption(HduUtilOption.Option.MountPoint).AddVar(MountPoint).AddOption(HduUtilOption.Option.Encryption).
                AddVar("AES-256").AddOption(HduUtilOption.Option.Mount).AddVar("required").
                AddOption(HduUtilOption.Option.StdInPass).AddOption(HduUtilOption.Option.Verbose, _hdiUtilSkipVerbose).SetPassword(new HdiUtilCmdBuilder.Password { Pass = Key, Confirm = false });

           // The attach output is kept because RenameLabelIfNeeded reads the device path from it.
           var output = StartHdiUtil(hdiUtilCmdBuilder);

            // These follow-up steps run whether or not the attach produced output; success is
            // decided only by the output at the end.
            CopyVolumeIconToDriveWhenNonExists();

            RenameLabelIfNeeded(output);
            EnableVaultIndexing();
            _AutoEjectProcess = StartSparseMonitor(MountPoint);
            
            return !String.IsNullOrEmpty(output);

        }

        /// <summary>
        /// Finds the disk device in the attach output, asks diskutil for its volume name and
        /// renames the volume to Label when the name does not end with Label. Returns true only
        /// when a rename ran and RenameDisk reported success; errors are logged and give false.
        /// </summary>
        private bool RenameLabelIfNeeded(String output)
        {
            if (String.IsNullOrEmpty(output))
            {
                return false;
            }

            try
            {
                var diskPath = GetMountedDiskPath(output);
                var diskLabel = GetLabelFormDisckPath(diskPath);

                var isLabelMatch = DoLabelsMatch(diskLabel, Label);
                if (!isLabelMatch)
                    return Rename(diskLabel, Label);
            }
            catch (NullReferenceException ex)
            {
                log.Warn($"The label could not be renamed the drive was not fount: {ex}");
            }
            catch (Exception ex)
            {
                log.Warn($"The label could not be renamed {ex}");
            }

            return false;
        }

        private string GetMountedDiskPath(String output)
        {
            try
            {
                // Matches from /dev/disk up to the last s2 on the same line, such as /dev/disk4s2.
                // With no match, Groups[0] still exists and holds an empty value.
                Match match = Regex.Match(output, @"\/dev\/disk.*s2");
                return  match.Groups.Count > 0 ? match.Groups[0].Value : String.Empty ;
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }
        void EnableVaultIndexing() 
        {
            StartVaultIndex();
        }

        private string GetLabelFormDisckPath(String diskPath)
        {
           var output = StartDiskUtil("info " + diskPath);

            return GetLabelNameFromDiskInfo(output);
        }

        private string GetLabelNameFromDiskInfo(String output)
        {

            try
            {
                // Captures letters, digits, underscores and whitespace between "Volume Name:" and
                // "Mounted:", including line breaks between them, then trims. Volume Name:   Vault
                // with Mounted: on a later line gives Vault; a name with other characters, such as
                // a hyphen, gives no match and an empty string.
                Match match = Regex.Match(output, @"Volume Name:\s(?<Label>[\w\s]+)\sMounted:");
                return match.Groups.Count > 0 ? match.Groups["Label"].Value.Trim() : String.Empty;
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        private bool DoLabelsMatch(String diskLabel, String dbLabel)
        {
            // A suffix test, so a disk label My Vault matches a stored label Vault, while an empty
            // disk label never matches.
            return !String.IsNullOrEmpty(diskLabel) && diskLabel.EndsWith(dbLabel);
        }

        private bool Rename(String oldLabel, String newLabel)
        {
            return this.filesystem.RenameDisk(oldLabel, newLabel);
        }

        /// <summary>
        /// Copies the icon from the resource folder to .VolumeIcon.icns on the mounted volume and
        /// has the filesystem service apply it. An existing icon file leaves everything as it is,
        /// and copy failures are only logged.
        /// </summary>
        void CopyVolumeIconToDriveWhenNonExists()
        {
            var iconfileName = $"{MountPoint}{Path.DirectorySeparatorChar}.VolumeIcon.icns";
            var iconReference = $"{MountPoint}{Path.DirectorySeparatorChar}Icon?";

            if (File.Exists(iconfileName))
            {
                return;
            }

            // Leading dots are trimmed from IconPath, so .icons/vault.icns resolves to
            // icons/vault.icns under the resource folder.
            var filePath = filesystem.GetResourceFolder() + RemoveHiddenFileMarkings(IconPath);

            try
            {
                File.Copy(filePath, iconfileName);
                this.filesystem.SetIcon(iconfileName, MountPoint);

            }
            catch (Exception ex)
            {
                log.Error($"Setting the drive icon failed: ex = {ex}]");
            }
        }

        Process ActivateUnmoutnDriveMonitor(String mountPoint)
        {
            return  StartSparseMonitor(mountPoint);
        }

        String RemoveHiddenFileMarkings(String file)
        {
            return file.TrimStart(new Char[] { '.' });
        }

        bool CheckIfDriveExistsIfNotCreateOne()
        {
            // Short-circuits, so create runs only when the image file is absent.
            return File.Exists(DataLocation) || create();
        }

        /// <summary>
        /// Runs diskutil with an empty password, so ExecuteCommand leaves standard input alone and
        /// returns only standard output.
        /// </summary>
        String StartDiskUtil( string args)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();

            startInfo.FileName = "diskutil";
            startInfo.Arguments = args;
            startInfo.ErrorDialog = true;

            if (startInfo != null)
            {
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = false;

                return ExecuteCommand( new HdiUtilCmdBuilder.Password { Pass = "", Confirm = false }, startInfo);  
            }

            return String.Empty;
        }

        /// <summary>
        /// Starts the bundled sparse-mac-wrapper with --mount and the quoted mount point and
        /// returns the running process without waiting. Any failure is logged and gives null.
        /// </summary>
        Process StartSparseMonitor(String mountPoint)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();

                startInfo.FileName = filesystem.GetFilePathFromResources("./sparse-mac-wrapper");

                startInfo.Arguments = "--mount \"" + mountPoint + "\"";
                startInfo.ErrorDialog = true;

                if (startInfo != null)
                {
                    startInfo.UseShellExecute = false;
                    startInfo.CreateNoWindow = false;

                   return Process.Start(startInfo);
                }

                return null;
            }
            catch (Exception ex)
            {
                log.Warn($"Starting sparce-mac-wrapper failed: {ex}");
                return null;
            }
        }

        /// <summary>
        /// With sizeInGB 50 this renders resize -size "50G" "/v/a.sparseimage" -stdinpass. The
        /// image path is added with AddVar, so it travels with the Size option instead of following
        /// the verb. The result of the hdiutil run is discarded.
        /// </summary>
        public void Resize(int sizeInGB) 
        {
            HdiUtilCmdBuilder hdiUtilCmdBuilder = new HdiUtilCmdBuilder();

            hdiUtilCmdBuilder.AddVerb(HdiUtilVerb.Verb.resize).
                AddOption(HduUtilOption.Option.Size).AddVar(String.Format("{0}G", sizeInGB)).
               AddVar(DataLocation).AddOption(HduUtilOption.Option.Verbose, _hdiUtilSkipVerbose).
                AddOption(HduUtilOption.Option.StdInPass).
                SetPassword(new HdiUtilCmdBuilder.Password { Pass = Key, Confirm = true });

            System.Console.WriteLine("Resize command is " + hdiUtilCmdBuilder.ToString());
            StartHdiUtil(hdiUtilCmdBuilder);
        }

        public void Compact() 
        {
            HdiUtilCmdBuilder hdiUtilCmdBuilder = new HdiUtilCmdBuilder();

            // AddOption(false) adds an option with no flag, so the image path given to it appears
            // as a bare argument: compact "/v/a.sparseimage" -stdinpass, with the key on standard
            // input.
            hdiUtilCmdBuilder.AddVerb(HdiUtilVerb.Verb.compact).AddOption(false).
               AddVar(DataLocation).AddOption(HduUtilOption.Option.Verbose, _hdiUtilSkipVerbose).
                AddOption(HduUtilOption.Option.StdInPass).
                SetPassword(new HdiUtilCmdBuilder.Password { Pass = Key, Confirm = true });

            System.Console.WriteLine("Compact command is " + hdiUtilCmdBuilder.ToString());
            StartHdiUtil(hdiUtilCmdBuilder);
        }

        /// <summary>
        /// Turns Spotlight indexing on with mdutil -i on for the mount root joined directly to
        /// Label, with no separator added, and waits for it. Output is read to the end first so a
        /// full pipe cannot stall the wait, and failures are only logged.
        /// </summary>
        void StartVaultIndex()
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();

                startInfo.FileName = "mdutil";

                startInfo.Arguments = "-i on '" + _volumePath + Label + "'";
                startInfo.ErrorDialog = true;
                startInfo.RedirectStandardOutput = true;


                if (startInfo != null)
                {
                    startInfo.UseShellExecute = false;
                    startInfo.CreateNoWindow = false;

                    using (Process process = Process.Start(startInfo))
                    {
                        process.StandardOutput.ReadToEnd();

                        process.WaitForExit();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn(String.Format("Starting smdutil failed: {0}", ex));
            }
        }

        /// <summary>
        /// Gathers three parts from the builder: the stored password, the process name hdiutil and
        /// the rendered verb.
        /// </summary>
        String StartHdiUtil(HdiUtilCmdBuilder builder)
        {
            return StartHdiUtil(builder.GetPassWord(), builder.GetProcessName(), builder.GetArgumetString());
        }

        String StartHdiUtil(HdiUtilCmdBuilder.Password password, string proccess, string args)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();

            startInfo.FileName = proccess;
            startInfo.Arguments = args;
            startInfo.ErrorDialog = true;

            if (startInfo != null)
            {
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = false;

                return ExecuteCommand(password, startInfo);
            }

            return String.Empty;
        }

        /// <summary>
        /// Redirects standard input only when a password is present. It waits 250 ms, writes the
        /// password as one line and closes the stream so the tool sees end of input; a failed write
        /// is printed and the stream is still closed. Standard output is read to the end before
        /// WaitForExit, while standard error is not captured, and callers test the returned text
        /// for emptiness.
        /// </summary>
        String ExecuteCommand(HdiUtilCmdBuilder.Password password, ProcessStartInfo processStartInfo)
        {
            String output = String.Empty;
            bool hasPassword = !String.IsNullOrEmpty(password.Pass);

            if (hasPassword)
            {
                processStartInfo.RedirectStandardInput = true;
            }
            processStartInfo.RedirectStandardOutput = true;

            using (Process process = Process.Start(processStartInfo))
            {
                if (hasPassword)
                {
                    StreamWriter input = process.StandardInput;
                    try
                    {
                        Thread.Sleep(250);
                        input.WriteLine(password.Pass);
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                    finally
                    {
                        input.Close();
                    }
                }

                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }

            return output;
        }
    }
        #endregion
}
