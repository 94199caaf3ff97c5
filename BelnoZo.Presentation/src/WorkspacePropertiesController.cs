/*
 * Runs a workspace properties dialog through IWorkspaceProperties. On load it fills the view from
 * the workspace, its local replica and the logged-on account. Cancel, Synchronize and Reindex act
 * at once, while Compact and Resize only set flags. OK compares the view with the replica read at
 * load; if the drive letter, data location or a flag differs, it closes the workspace, applies the
 * changes, moves the data, saves the replica and reopens the workspace. The flags and the replica
 * are shared between load, the button handlers and OK, so OK depends on load having run first.
 */
using Client.Workspace;
using Client.Workspace.Enums;
using ErrorHandling;
using Logging;
using BelnoZo.Business;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using DaldeNor;
using System;
using System.IO;

namespace BelnoZo.Presentation
{
    public class WorkspacePropertiesController : BaseController<IWorkspaceProperties, WorkspacePropertiesFormInfo>
    {
        /// <summary>
        /// Log instance to be used
        /// </summary>
        private static readonly ILog log = LogManager.GetClassLogger(typeof(WorkspacePropertiesController));        
        /// <summary>
        /// Compact and Resize set these flags and OK reads them; nothing shown resets them, so they
        /// stay true for the controller's lifetime.
        /// </summary>
        private bool _blnCompactPressed, _blnReindexClicked, _blnResizePressed;
        /// <summary>
        /// Read at load and used by OK both as the baseline for change detection and as the record
        /// written back through LocalReplicaFactory.Update. When it is null, OK only saves
        /// AutoConnect.
        /// </summary>
        private LocalReplica _objLocalReplica;
        private Account _objAccount = null;

        public WorkspacePropertiesController(IWorkspaceProperties pGuiInterface) : base(pGuiInterface)
        {
        }

        public WorkspacePropertiesController(IWorkspaceProperties pGuiInterface, WorkspacePropertiesFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
        {
        }

        //nur zum testen
        protected virtual LocalReplicaTask LocalReplicaTask
        {
            get
            {
                // Virtual so a subclass can supply another instance; load uses it to list unused
                // drive letters.
                return LocalReplicaTask.getInstance();
            }
        }

        /// <summary>
        /// Attaches the handlers for all eight view events; _GuiInterface_closed detaches the same
        /// eight, so any handler added here needs a matching removal there.
        /// </summary>
        protected override void initialise()
        {
            //Alle Controls eventhandler zuweisen
            this._GuiInterface.cancelClicked += btnCancel_Click;
            this._GuiInterface.synchronizeClicked += btnSynchronize_Click;
            this._GuiInterface.okClicked += btnOK_Click;
            this._GuiInterface.resizeClicked += btnResize_Click;
            this._GuiInterface.compactClicked += btnCompact_Click;
            this._GuiInterface.closed += _GuiInterface_closed;
            this._GuiInterface.load += _GuiInterface_load;
            this._GuiInterface.reindexClicked += btnReindex_Click;

        }

        private void _GuiInterface_load()
        {                   
            _GuiInterface.setFileserverLabel(MyFormInfo.Workspace.Label);
            _GuiInterface.setAutoLogon(MyFormInfo.Workspace.AutoConnect);
            // This lookup only decides IsDirectory, which is false when the workspace has no
            // replica; the same lookup runs again below for the shared field.
            LocalReplica objTypeReplica = LocalReplicaFactory.getByWorkspace(MyFormInfo.Workspace);
            _GuiInterface.IsDirectory = objTypeReplica != null && objTypeReplica.Type == Client.Workspace.Enums.VirtualDriveImportOptions.Directory;
            IWorkspaceTask workspaceTask = WorkspaceTask.getInstance();
            _GuiInterface.EnableResize = workspaceTask.IsResizable(MyFormInfo.Workspace);
            _GuiInterface.EnableCompact = workspaceTask.IsCompactable(MyFormInfo.Workspace);
            // Proposed size shown to the user; OK passes whatever NewDiskSize holds at that moment
            // to Resize.
            _GuiInterface.NewDiskSize = 250;
            // When no account is found, the user name field stays unset.
            _objAccount = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(MyFormInfo.Workspace);
            if (_objAccount != null) { _GuiInterface.setUserName(_objAccount.ServerUserName); }
            _objLocalReplica = LocalReplicaFactory.getByWorkspace(MyFormInfo.Workspace);
            if (_objLocalReplica != null)
            {
                _GuiInterface.SetReservedDriveLetter(_objLocalReplica.CurrentPath);
                _GuiInterface.SetUnusedDriveLetters(LocalReplicaTask.getUnusedDriveLetters());
                // Passes the current path together with the IsFixed flag from the drive-mapping
                // proposal for this workspace.
                _GuiInterface.setSelectedDriveLetter(_objLocalReplica.CurrentPath, DriveMappingHandler.getSingleProposal((FormInfo as WorkspacePropertiesFormInfo).Workspace).IsFixed);
                _GuiInterface.setDataLocation(_objLocalReplica.DataLocation);
                _GuiInterface.setDirectServerLink(_objLocalReplica.DirectServerLink);
            }
        }

        private void _GuiInterface_closed(IForm sender)
        {
            this._GuiInterface.cancelClicked -= btnCancel_Click;
            this._GuiInterface.synchronizeClicked -= btnSynchronize_Click;
            this._GuiInterface.okClicked -= btnOK_Click;
            this._GuiInterface.resizeClicked -= btnResize_Click;
            this._GuiInterface.compactClicked -= btnCompact_Click;
            // The handler detaches itself while running, so the view raises closed to this
            // controller only once.
            this._GuiInterface.closed -= _GuiInterface_closed;
            this._GuiInterface.load -= _GuiInterface_load;
            this._GuiInterface.reindexClicked -= btnReindex_Click;
        }



        /// <summary>
        /// Beim Clicken auf Abbrechen soll einfach das Form wieder geschlossen werden. Es wird dabei nichts ausgeführt
        /// </summary>
        private void btnCancel_Click()
        {
            this._GuiInterface.Close();
        }

        /// <summary>
        /// Sets FullSyncStatus to Required, then calls Syncer.sync; it does nothing when the form
        /// has no workspace.
        /// </summary>
        private void btnSynchronize_Click()
        {
            if (MyFormInfo.Workspace != null)
            {
                log.Info(string.Format("User clicked Synchronize in Workspace properties: Scheduling FullSync for {0}", MyFormInfo.Workspace.Label));
                MyFormInfo.Workspace.FullSyncStatus = FullSyncState.Required;
                Syncer.sync(MyFormInfo.Workspace);
            }
        }


        private void btnOK_Click()
        {
            bool error = false;
            // Shown without animation; it is cleared only on success, at the end of this method.
            this._GuiInterface.SetMessage(GUIMessageCode.PleaseWaitSavingSettings, GUIKnightRiderType.NoKnightRider);
            // AutoConnect is written to the workspace in every case, even when there is no replica
            // or a later step fails.
            MyFormInfo.Workspace.AutoConnect = this._GuiInterface.getAutoConnect();

            if (_objLocalReplica != null)
            {
                bool blnDrvLetterChg, blnDataLocationChg;

                // Equals compares against the values read at load, so a drive letter the user left
                // unchanged gives false and triggers nothing.
                blnDrvLetterChg = !this._GuiInterface.getSelectedDriveLetter().Equals(_objLocalReplica.CurrentPath);
                blnDataLocationChg = !this._GuiInterface.getDataLocation().Equals(_objLocalReplica.DataLocation);

                // If only auto-logon changed, none of these is true and the workspace is neither
                // closed nor reopened.
                if (blnDataLocationChg || blnDrvLetterChg || _blnCompactPressed || _blnResizePressed)
                {
                    // The workspace stays closed through compact, resize and the data move, and is
                    // reopened at the end of this block.
                    WorkspaceTask.getInstance().Close(MyFormInfo.Workspace);

                    if (blnDrvLetterChg)
                    {
                        // Only PreferredPath changes; CurrentPath keeps its value.
                        _objLocalReplica.PreferredPath = this._GuiInterface.getSelectedDriveLetter();
                    }
                    if (_blnCompactPressed)
                    {
                        WorkspaceTask.getInstance().Compact(MyFormInfo.Workspace);
                    }
                    if (_blnResizePressed)
                    {
                        WorkspaceTask.getInstance().Resize(MyFormInfo.Workspace, this._GuiInterface.NewDiskSize);
                    }
                    if (blnDataLocationChg)
                    {
                        // Any exception in the copy is caught here: error keeps the form open, but
                        // the replica update and reopen below still run.
                        try
                        {
                            //recursively copy the folder
                            if (CurrentEnvironment.Platform == DaldeNor.OSPlatform.Windows && _objLocalReplica.Type == Client.Workspace.Enums.VirtualDriveImportOptions.ExistingImage
                                || _objLocalReplica.Type == Client.Workspace.Enums.VirtualDriveImportOptions.Directory)
                            {
                                // && binds tighter than ||, so a folder copy is done for
                                // ExistingImage on Windows, or for Directory on any platform;
                                // every other case copies a single file.
                                DirectoryInfo sourceDirectory = new DirectoryInfo(_objLocalReplica.DataLocation);
                                DirectoryInfo destinationDirectory = new DirectoryInfo(this._GuiInterface.getDataLocation());
                                // Files already present in the target are overwritten.
                                copyRecursively(sourceDirectory, destinationDirectory);  //copy all content

                                try
                                {
                                    //cleanup after successful copy operation
                                    if (sourceDirectory != null)
                                    {
                                        // The source is deleted only after the whole copy has
                                        // returned. A failed delete is reported but does not set
                                        // error, so the new location is still adopted.
                                        sourceDirectory.Delete(true); //recursively delete source folder
                                    }
                                }
                                catch (Exception e)
                                {
                                    DaldeNor.Singleton<ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.GuiWorkspaceDataLocationChangeFailed,
                                        "The data location was changed successfully, BUT the original file could not be deleted: cleanup failed", e);
                                }
                            }
                            else //just copy the file
                            {
                                //create a copy of the file
                                File.Copy(_objLocalReplica.DataLocation, this._GuiInterface.getDataLocation());

                                // As with the folder case, a failed delete is only reported.
                                try
                                {
                                    //cleanup after successful copy operation
                                    File.Delete(_objLocalReplica.DataLocation);
                                }
                                catch (Exception e)
                                {
                                    DaldeNor.Singleton<ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.GuiWorkspaceDataLocationChangeFailed,
                                        "The data location was changed successfully, BUT the original file could not be deleted: cleanup failed", e);
                                }
                            }

                            // Reached only when the copy succeeded; after a failure the replica
                            // keeps its old location.
                            _objLocalReplica.DataLocation = this._GuiInterface.getDataLocation();                                
                        }
                        catch (Exception e)
                        {
                            error = true;
                            DaldeNor.Singleton<ErrorReportManager>.Instance.Report(ErrorHandling.LogCode.GuiWorkspaceDataLocationChangeFailed,
                                "Failed to change data location", e);
                            // The error message with animation replaces the wait message, and the
                            // form stays open.
                            this._GuiInterface.SetMessage(ErrorHandling.LogCode.GuiWorkspaceDataLocationChangeFailed, GUIKnightRiderType.KnightRider);
                        }
                    }                        

                    // Runs even after a failed move, so the workspace is reopened with the
                    // unchanged data location.
                    LocalReplicaFactory.Update(_objLocalReplica);                        
                    WorkspaceTask.getInstance().Open(MyFormInfo.Workspace, false);
                }
            }

            if (!error)
            {
                this._GuiInterface.ClearMessage();
                this._GuiInterface.Close();
            }
        }


        /// <summary>
        /// Es wird durch Bestaetigen von Resize dafuer gesorgt, dass beim Speichern die Groesse des LZ geaendert wird.         
        /// </summary>
        private void btnResize_Click()
        {
            // Nothing is resized here; OK performs the resize with the workspace closed.
            _blnResizePressed = true;
        }

        /// <summary>
        /// Es wird durch Bestaetigen von Compact dafuer gesorgt, dass vor dem Ende der Verbindung der LZ nochmal komprimiert wird.         
        /// </summary>
        private void btnCompact_Click()
        {
            // Nothing is compacted here; OK performs the compact with the workspace closed.
            _blnCompactPressed = true;
        }

        /// <summary>
        /// Es wird durch Bestaetigen von Reindex dafuer gesorgt, dass der Index zurueckgesetzt und ein FullSync verlangt wird.         
        /// </summary>
        private void btnReindex_Click()
        {
            // Looked up by workspace Name through ReplicaManager, not through LocalReplicaFactory
            // as in load.
            SyncLib.Client.Replica.IClientLocalReplica replica = ReplicaManager.Get(MyFormInfo.Workspace.Name);
            if (replica != null)
            {
                log.Info("User clicked Reindex in Workspace properties: index will be rebuilt in archive and FullSync status will be set to Required for " + MyFormInfo.Workspace.Name);
                // Cancels any running sync, then marks a full sync as required, then resets the
                // index, in that order.
                Syncer.cancel(MyFormInfo.Workspace);
                MyFormInfo.Workspace.FullSyncStatus = FullSyncState.Required;
                replica.ResetIndex();
            }
            else
            {
                // Reported with no exception; the workspace status is left unchanged.
                Singleton<ErrorReportManager>.Instance.Report(LogCode.GuiWorkspaceReindexReplicaNotFound, "The replica to reindex could not be found", null);
            }
        }


        /// <summary>
        /// Creates the target if it is missing, copies the files of this level, then recurses into
        /// each subdirectory. Example: source holding a.txt and sub/b.txt gives target/a.txt and
        /// target/sub/b.txt.
        /// </summary>
        public static void copyRecursively(DirectoryInfo source, DirectoryInfo target)
        {
            if (!Directory.Exists(target.FullName))
            {
                Directory.CreateDirectory(target.FullName);
            }
            foreach (FileInfo fi in source.GetFiles())
                fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory also succeeds when the folder already exists, so copying into
                // a filled target merges the folders.
                var nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                copyRecursively(diSourceSubDir, nextTargetSubDir);
            }
        }
        
    }
}
