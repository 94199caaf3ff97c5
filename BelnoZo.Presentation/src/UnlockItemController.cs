/*
 * Shows who holds a lock on a file or folder and lets the user release it. On load, the form's
 * path is resolved into its mounted local replica, its workspace and the path relative to the
 * replica. The lock is then looked up in LockManager and the view is filled, or the form closes
 * with a message if no lock is found. If the lock belongs to this location, unlocking starts at
 * once without waiting for a click; otherwise the Unlock button starts it. UnlockAsync removes the
 * lock on a worker thread, closes the form on success, and on failure shows an error and keeps the
 * form open.
 */
using Logging;
using DaldeNor;
using System;
using System.IO;
using System.Runtime.Versioning;
using System.Threading.Tasks;

using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Business;
using BelnoZo.Business.API;
using BelnoZo.Business.API.ApiResponses;
using ErrorHandling;

using IO.Filesystem.Locking;

using IO.Path;

namespace BelnoZo.Presentation {
    /// <summary>
    /// Controller for the unlock form
    /// </summary>
    public class UnlockItemController : BaseController<IUnlockItem, UnlockFormInfo> {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(UnlockItemController));

        /// <summary>
        /// Normalized absolute path of the target, used for display, for the relative path and for
        /// removing the lock.
        /// </summary>
        private string _ControllerFilePath;
        private string _ControllerFileName;

        private LocalReplica _LocalReplica;
        private Workspace _Workspace;
        /// <summary>
        /// Path of the target relative to the replica's current path; the lock lookup uses it.
        /// </summary>
        private string _RelativePath;


        public UnlockItemController(IUnlockItem pGuiInterface) : base(pGuiInterface) { }
        public UnlockItemController(IUnlockItem pGuiInterface, UnlockFormInfo pFormInfo) : base(pGuiInterface, pFormInfo) { }

        protected override void initialise() {

            _GuiInterface.load += OnGuiInterfaceLoaded;
            _GuiInterface.closed += OnGuiInterfaceClosed;
            _GuiInterface.UnlockClicked += OnUnlockClicked;
            _GuiInterface.CancelClicked += OnCancelCklicked;
            _GuiInterface.WhatIsLockingInfoClicked += OnWhatIsLocking;
            
        }

        private void OnGuiInterfaceLoaded() {

            try {
                // A failure in any of these steps ends the load with a stop message, and the form
                // stays open with nothing filled in.
                _ControllerFilePath = PathHelper.NormalizeAbsolutePath(MyFormInfo.FilePath);
                DirectoryInfo _ControllerDirectoryInfo = Directory.GetParent(MyFormInfo.FilePath);
                _ControllerFileName = Path.GetFileName(MyFormInfo.FilePath);
                // The replica is found from the parent directory, because the target may itself be
                // a file.
                _LocalReplica = LocalReplicaFactory.getMountedByCurrentPath(_ControllerDirectoryInfo.FullName);
                _Workspace = WorkspaceFactory.getByLocalReplica(_LocalReplica);

                _RelativePath = PathHelper.GetRelativePath(_LocalReplica.CurrentPath, _ControllerFilePath);
            }
            catch (Exception ex) {
                _GuiInterface.SetMessage(LogCode.LockedErrorInitializingLockForm, GUIKnightRiderType.Stop);
                log.Debug("Error initializing lock form", ex);
                return;
            }

            bool isLockedByCallingLocation = false;

            // Placeholder values that are replaced as soon as a lock is found.
            string ownerName = "Unknown";
            string lockLocationID = "Unknown";

            var path = LockManager.Instance.GetPathFromRelative(_Workspace.Name, _RelativePath);
            if (LockManager.Instance.TryGetLocked(_Workspace.Name, path, out ILockedPath lockedPath)) {
                // Ownership is decided by comparing the lock's location ID with the string form of
                // this machine's location ID.
                isLockedByCallingLocation = lockedPath.LockLocationID == Settings.LocationID.ToString();
                ownerName = lockedPath.OwnerName;
                lockLocationID = lockedPath.LockLocationID;
            }
            else {
                // Without a lock there is nothing to show or release, so the form closes.
                _GuiInterface.SetMessage(LogCode.LockedCouldNotGetLockFromDb, GUIKnightRiderType.Stop);
                _GuiInterface.Close();
                return;
            }

            _GuiInterface.SetIsFile(PathHelper.IsFile(_ControllerFilePath));
            _GuiInterface.SetHeaderName(_ControllerFileName);
            _GuiInterface.SetHeaderPath(_ControllerFilePath);
            _GuiInterface.SetLockOwner(ownerName);
            // lockedPath is always assigned at this point, because the not-found branch has
            // already returned.
            _GuiInterface.SetExpirationDate(lockedPath.ExpiryDateTime.ToString());
            _GuiInterface.SetLockLocation(lockLocationID);

            if (isLockedByCallingLocation) {
                // A lock held by this location is released without confirmation; the load returns
                // at once, and the outcome reaches the user through UnlockAsync's messages and
                // close.
                UnlockAsync();
                return;
            }
        }

        private void OnGuiInterfaceClosed(IForm form) {
            _GuiInterface.load -= OnGuiInterfaceLoaded;
            _GuiInterface.closed -= OnGuiInterfaceClosed;
            _GuiInterface.UnlockClicked -= OnUnlockClicked;
            _GuiInterface.CancelClicked -= OnCancelCklicked;
            _GuiInterface.WhatIsLockingInfoClicked -= OnWhatIsLocking;
        }

        private void OnUnlockClicked() {
            UnlockAsync();
        }
        private async Task<bool> UnlockAsync() {

            try {
                _GuiInterface.SetMessage(GUIMessageCode.Unlocking, GUIKnightRiderType.Show);

                // Lock removal runs on the thread pool, so the form stays responsive while it
                // works.
                await Task.Run(() => {
                    var absolutePath = LockManager.Instance.GetPathFromAbsolute(_Workspace.Name, _ControllerFilePath);
                    LockManager.Instance.RemoveLock(_Workspace.Name, absolutePath, Settings.LocationID.ToString());
                });

                _GuiInterface.ClearMessage();
                _GuiInterface.Close();
                return true;
            }
            catch (LockException lockEx) {
                _GuiInterface.SetMessage(lockEx.ErrorCode, GUIKnightRiderType.Stop, lockEx.Message);
            }
            catch (Exception) {
                _GuiInterface.SetMessage(LogCode.LockedCouldNotUnlock, GUIKnightRiderType.Stop);
            }

            // The method reaches this return only after an error, and the form stays open.
            return false;
        }

        private void OnCancelCklicked() {
            Console.WriteLine("Unlock canceled");
            _GuiInterface.Close();
        }
        private void OnWhatIsLocking() {
            BrowseTo(BelnoZo.Business.Settings.LockingFAQUrl);
        }
    }
}
