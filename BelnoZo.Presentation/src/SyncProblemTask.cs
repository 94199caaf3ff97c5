/*
 * Resolves sync problems, either automatically or through an action chosen for the problem.
 * autoSolveIfPossible picks a path by error type. A virus problem goes through
 * solveWithMoveToQuarantine, then a workspace sync, then deletion of the problem. A directory
 * conflict goes through autoSolveDirectoryConflict, which either recreates a locally deleted
 * directory or adds a sync path for a remotely deleted one, then syncs. Recreated directories are
 * kept in a shared static dictionary keyed by workspace name, and cleanup empties it for a
 * workspace once that workspace is paused. The manual solvers change a sync path's direction, add
 * a temporary ignore, or rename through doLocalRename, and solveWithRename falls back to the move
 * API.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Utilities.ErrorReporting;
using log4net;
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Notifications;
using BelnoZo.Business.Syncing;
using BelnoZo.Business.API;

namespace BelnoZo.Presentation
{
    public static class SyncProblemTask
    {
        /// <summary>
        /// Directories recreated by autoSolveDirectoryConflict, listed per workspace name. The same
        /// path can be listed twice. Entries are removed only by cleanup, one workspace at a time.
        /// </summary>
        private static Dictionary<string, List<string>> _dicWorkspaceDirectoriesToCleanup = new Dictionary<string, List<string>>();

        private static readonly ILog log = LogManager.GetLogger(typeof(SyncProblemTask));

        /// <summary>
        /// Only the VirusDetected and Conflict types are acted on; any other type returns without a
        /// change. For conflicts, only directory deletions are handled here, so a file conflict on
        /// a bidirectional path is left for the user.
        /// </summary>
        public static void autoSolveIfPossible(SyncProblem pSyncProblem)
        {
            if (pSyncProblem.SyncErrorType == SyncErrorType.VirusDetected)
            {
                try
                {
                    //move to quarantine and sync the workspace; a failed move keeps the problem
                    if (!solveWithMoveToQuarantine(pSyncProblem))
                        return;
                    // The sync runs only after the move has succeeded. The problem is deleted
                    // last, so if the lookup or the sync throws, the problem is kept and the error
                    // is reported below.
                    Workspace workspace = WorkspaceFactory.getInstance().GetObject(pSyncProblem.SyncPath.WorkspaceID);
                    Syncer.sync(workspace);
                    //delete problem
                    SyncProblemManager.delete(pSyncProblem);
                }
                catch (Exception ex)
                {
                    ErrorReporter.report(LogCode.SyncProblems, "Failed to auto-solve Virus SyncProblem", ex);
                }
            }
            else if (pSyncProblem.SyncErrorType == SyncErrorType.Conflict)
            {
                // A path that already has a single direction, such as Upload or Download set by
                // the overwrite solvers, already states which side wins, so the conflict counts as
                // solved. A null SyncPath does not take this shortcut and goes on to the cast.
                if (pSyncProblem.SyncPath != null && pSyncProblem.SyncPath.SyncDirection != SyncDirection.BiDirectional)
                {
                    SyncProblemManager.delete(pSyncProblem);
                    log.Debug("Autosolved Conflict SyncProblem because it is already scheduled for OneWay sync. (== solution)");
                    return;
                }

                try
                {
                    // The cast throws if a problem typed Conflict is not a ConflictSyncProblem;
                    // that exception is caught and reported below.
                    ConflictSyncProblem conflictSyncProblem = (ConflictSyncProblem)pSyncProblem;
                    if (conflictSyncProblem.LocalEvent == FileEvent.DirectoryDeleted || conflictSyncProblem.RemoteEvent == FileEvent.DirectoryDeleted)
                    {
                        autoSolveDirectoryConflict(conflictSyncProblem);
                    }
                }
                catch (Exception ex)
                {
                    ErrorReporter.report(LogCode.SyncProblems, "Failed to auto solve directory conflict", ex);
                }
            }
        }

        /// <summary>
        /// Nothing happens when SyncPath or the workspace is null. If both sides report
        /// DirectoryDeleted, the local branch is the one taken.
        /// </summary>
        private static void autoSolveDirectoryConflict(ConflictSyncProblem pConflictSyncProblem)
        {
            if (pConflictSyncProblem.SyncPath != null)
            {
                Workspace workspace = WorkspaceFactory.getInstance().GetObject(pConflictSyncProblem.SyncPath.WorkspaceID);
                if (workspace != null)
                {
                    if (pConflictSyncProblem.LocalEvent == FileEvent.DirectoryDeleted)
                    {
                        LocalReplica localReplica = LocalReplicaFactory.getInstance().getByWorkspace(workspace);
                        if (localReplica != null && !string.IsNullOrEmpty(localReplica.CurrentPath))
                        {
                            // Builds the absolute local path. With a replica path "D:\Work" and a
                            // FilePath "docs\a", a separator is added and the result is
                            // "D:\Work\docs\a".
                            string workspaceParentFolder = localReplica.CurrentPath;
                            if (!workspaceParentFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                            {
                                workspaceParentFolder += Path.DirectorySeparatorChar;
                            }
                            workspaceParentFolder += pConflictSyncProblem.FilePath;

                            // Creates any missing parent directories and does nothing if the
                            // directory already exists.
                            Directory.CreateDirectory(workspaceParentFolder);
                            if (!_dicWorkspaceDirectoriesToCleanup.ContainsKey(workspace.Name))
                            {
                                _dicWorkspaceDirectoriesToCleanup.Add(workspace.Name, new List<string>());
                            }
                            // Kept so that cleanup can delete the directory later if the sync
                            // leaves it without files.
                            _dicWorkspaceDirectoriesToCleanup[workspace.Name].Add(workspaceParentFolder);
                            GUIManager.notify<LocalDeletedDirectoryConflictNotification>(pConflictSyncProblem.FilePath, workspace.Label);
                        }
                    }
                    else if (pConflictSyncProblem.RemoteEvent == FileEvent.DirectoryDeleted)
                    {
                        // Turns the directory into a pattern for its contents. For example, "docs"
                        // becomes "docs\*" when '\' is the separator, and a bidirectional Unison
                        // sync path is created for that pattern if none exists.
                        string directoryFilePath = pConflictSyncProblem.FilePath;
                        if (!directoryFilePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        {
                            directoryFilePath += Path.DirectorySeparatorChar;
                        }
                        directoryFilePath += "*";
                        SyncPathFactory.getInstance().CreateIfNotExists(workspace, directoryFilePath, SyncDirection.BiDirectional, SyncPathType.Unison, true);
                        GUIManager.notify<RemoteDeletedDirectoryConflictNotification>(pConflictSyncProblem.FilePath, workspace.Label);
                    }

                    // This log line and the sync below also run when the local branch was skipped
                    // because there was no replica or it had an empty path.
                    log.Debug("Autosolved DirectoryConflict SyncProblem. (start new sync for directory contents + show notifier)");

                    // Runs for both branches.
                    Syncer.sync(workspace);
                }
            }
        }

        /// <summary>
        /// Moves the local file into the workspace quarantine folder. Any failure is reported here
        /// and never rethrown; false tells the caller the file was not moved.
        /// </summary>
        public static bool solveWithMoveToQuarantine(SyncProblem pSyncProblem)
        {
            // With a null SyncPath the method returns false and reports nothing.
            if (pSyncProblem.SyncPath != null)
            {
                try
                {
                    Workspace workspace = WorkspaceFactory.getInstance().GetObject(pSyncProblem.SyncPath.WorkspaceID);
                    LocalReplica localReplica = LocalReplicaFactory.getInstance().getByWorkspace(workspace);
                    // A missing replica or workspace raises an exception here, which is reported
                    // below, and the method then returns false.
                    string localReplicaPath = localReplica.CurrentPath;
                    // Both slash styles are checked so that a path already ending in '/' does not
                    // get a second separator.
                    if (!localReplicaPath.EndsWith("\\") && !localReplicaPath.EndsWith("/"))
                    {
                        localReplicaPath += Path.DirectorySeparatorChar;
                    }
                    string fileToQuarantineFullPath = localReplicaPath + pSyncProblem.FilePath;

                    string quarantineTargetFileName = Utilities.IO.Path.getFileName(pSyncProblem.FilePath);
                    // The first candidate keeps the original file name directly inside the
                    // workspace's quarantine directory.
                    string quarantineTargetPath = String.Format("{0}{1}{2}", workspace.QuarantineDir, Path.DirectorySeparatorChar, Path.GetFileName(fileToQuarantineFullPath));
                    string quarantineTargetFileNameWithoutExtension = Utilities.IO.Path.getFileNameWithoutExtension(pSyncProblem.FilePath);
                    string quarantineTargetFileExtension = Utilities.IO.Path.getExtension(pSyncProblem.FilePath);

                    // If the name is taken, a counter goes between the base name and the extension
                    // until a free name is found. For example, base "report" and extension ".pdf"
                    // give "report_v1.pdf", then "report_v2.pdf", and so on.
                    bool exists = File.Exists(quarantineTargetPath);
                    int i = 0;
                    while (exists)
                    {
                        i++;
                        quarantineTargetFileName = quarantineTargetFileNameWithoutExtension + "_v" + i + quarantineTargetFileExtension;
                        quarantineTargetPath = String.Format("{0}{1}{2}", workspace.QuarantineDir, Path.DirectorySeparatorChar, quarantineTargetFileName);
                        exists = File.Exists(quarantineTargetPath);
                    }

                    // File.Move throws if the source is missing or the target has appeared since
                    // the check. The catch then turns that into a false result.
                    File.Move(fileToQuarantineFullPath, quarantineTargetPath);

                    // The notification is raised only after the move has succeeded.
                    GUIManager.notify(new VirusDetectedNotification(workspace));

                    log.Debug("Solved Virus SyncProblem with MoveToQuarantine.");
                    return true;

                }
                catch (Exception ex)
                {
                    ErrorReporter.report(LogCode.SyncProblems, "An error occurred while moving virus to quarantine.", ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the other solvers, this one needs a non-null SyncPath. A null one throws after
        /// Create has already run. The pattern is the problem's relative FilePath.
        /// </summary>
        public static void solveWithTempIgnore(SyncProblem pSyncProblem)
        {
            //add ignore
            UserIgnore ignore = UserIgnoreFactory.getInstance().Create();
            ignore.Active = true;
            ignore.Pattern = pSyncProblem.FilePath;
            ignore.Type = UserIgnoreType.Temporary;
            ignore.WorkspaceID = pSyncProblem.SyncPath.WorkspaceID;
            ignore.UnisonType = UnisonIgnoreType.OneWay;

            // The ignore is persisted only by this Update call; setting the properties above is
            // not enough.
            UserIgnoreFactory.getInstance().Update(ignore);

            log.Debug("Solved SyncProblem with TempIgnore");
        }

        /// <summary>
        /// Upload gives the path a single direction, so autoSolveIfPossible treats a later conflict
        /// on it as already solved. A null SyncPath does nothing.
        /// </summary>
        public static void solveWithOverwriteRemote(SyncProblem pSyncproblem)
        {
            if (pSyncproblem.SyncPath != null)
            {
                pSyncproblem.SyncPath.SyncDirection = SyncDirection.Upload;
                SyncPathFactory.getInstance().Update(pSyncproblem.SyncPath);
                log.Debug("Solved SyncProblem with OverwriteRemote");
            }
        }

        /// <summary>
        /// The same as solveWithOverwriteRemote, but with Download, so the server side wins on the
        /// next sync.
        /// </summary>
        public static void solveWithOverwriteLocal(SyncProblem pSyncproblem)
        {
            if (pSyncproblem.SyncPath != null)
            {
                pSyncproblem.SyncPath.SyncDirection = SyncDirection.Download;
                SyncPathFactory.getInstance().Update(pSyncproblem.SyncPath);
                log.Debug("Solved SyncProblem with OverwriteLocal");
            }
        }

        /// <summary>
        /// Renames a file localy without first asking the server
        /// </summary>
        private static string doLocalRename(Workspace pWorkspace, SyncProblem pSyncProblem, string pNewFileName)
        {
            // Returns an empty string when a directory or file was moved locally. Otherwise it
            // returns the new relative path with '/' separators, which solveWithRename passes to
            // the move API.
            LocalReplica localReplica = LocalReplicaFactory.getInstance().getByWorkspace(pWorkspace);
            string localReplicaPath = localReplica.CurrentPath;
            if (!localReplicaPath.EndsWith("\\") && !localReplicaPath.EndsWith("/"))
            {
                localReplicaPath += Path.DirectorySeparatorChar;
            }
            string localSourcePath = localReplicaPath + pSyncProblem.FilePath;

            // Works out the parent of FilePath with '/' separators. A trailing '/' is trimmed
            // first, so "docs/sub/" gives the parent "docs". When there is no '/' after position
            // 0, the parent is empty.
            string localPathWithoutFilename = pSyncProblem.FilePath.Replace(Path.DirectorySeparatorChar, '/');
            if (localPathWithoutFilename.EndsWith("/"))
            {
                localPathWithoutFilename = localPathWithoutFilename.Remove(localPathWithoutFilename.Length - 1);
            }
            int lastIndex = localPathWithoutFilename.LastIndexOf("/");
            if (lastIndex > 0)
            {
                localPathWithoutFilename = localPathWithoutFilename.Remove(lastIndex);
            }
            else
            {
                localPathWithoutFilename = "";
            }
            // For example, "docs/old.txt" renamed to "new.txt" gives "docs/new.txt". "old.txt"
            // gives "/new.txt", because the separator is added to an empty parent.
            string localFilePath = localPathWithoutFilename + Path.DirectorySeparatorChar + pNewFileName;
            localFilePath = localFilePath.Replace(Path.DirectorySeparatorChar, '/');
            string localTargetPath = localReplicaPath + localFilePath;

            // try to do it locally
            try
            {
                // A directory is tried first. If moving it throws, the error is reported and the
                // file branch still runs; File.Exists is false for a directory, so control reaches
                // the final return.
                if (Directory.Exists(localSourcePath))
                {
                    Directory.Move(localSourcePath, localTargetPath);
                    return String.Empty;
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.report(LogCode.SyncProblems, "An error occurred while solving sync problems.", ex);
            }
            try
            {
                if (File.Exists(localSourcePath))
                {
                    File.Move(localSourcePath, localTargetPath);
                    return String.Empty;
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.report(LogCode.SyncProblems, "An error occurred while solving sync problems.", ex);
            }

            // Reached when the source does not exist or a move failed. The caller treats any
            // non-empty value as a failed local rename.
            return localFilePath;
        }

        /// <summary>
        /// Renames a file locally instead of resyncing
        /// </summary>
        public static void solveWithLocalRename(SyncProblem pSyncProblem, string pNewFileName)
        {
            // A failed local rename does nothing more here: there is no API fallback and no
            // direction change. After a successful rename, a Conflict problem's path is set to
            // Download and persisted, so the next sync takes the server side.
            if (pSyncProblem.SyncPath != null)
            {
                Workspace workspace = WorkspaceFactory.getInstance().GetObject(pSyncProblem.SyncPath.WorkspaceID);
                string newPath = doLocalRename(workspace, pSyncProblem, pNewFileName);

                if (newPath == string.Empty)
                {
                    // the rename was done localy, server sync next required
                    if (pSyncProblem.SyncErrorType == SyncErrorType.Conflict)
                    {
                        pSyncProblem.SyncPath.SyncDirection = SyncDirection.Download;
                        SyncPathFactory.getInstance().Update(pSyncProblem.SyncPath);
                    }
                    log.Debug("Solved SyncProblem with LocalRename");
                    return;
                }
            }
        }

        public static void solveWithRename(SyncProblem pSyncProblem, string pNewFileName)
        {
            if (pSyncProblem.SyncPath != null)
            {
                Workspace workspace = WorkspaceFactory.getInstance().GetObject(pSyncProblem.SyncPath.WorkspaceID);
                string newPath = doLocalRename(workspace, pSyncProblem, pNewFileName);
                if (newPath == string.Empty)
                {
                    // the rename was done localy, server sync next required
                    if (pSyncProblem.SyncErrorType == SyncErrorType.Conflict)
                    {
                        pSyncProblem.SyncPath.SyncDirection = SyncDirection.Download;
                        SyncPathFactory.getInstance().Update(pSyncProblem.SyncPath);
                    }
                    log.Debug("Solved SyncProblem with Rename (local)");
                    return;
                }

                // the rename was not successful, so use the move-API
                MoveApiTask task = new MoveApiTask(AccountFactory.getInstance().getLoggedOnWithWriteAccessForWorkspace(workspace), workspace, pSyncProblem.FilePath, newPath);
                // sendAsync starts the request; the log line and the status reset below run
                // straight after that call.
                task.sendAsync();
                log.Debug("Solved SyncProblem with Rename (API)");
                // Only TooManyChanges problems reset the workspace's full-sync status. The reset
                // is made only when the status is not already NeedNone, and it is persisted
                // through WorkspaceFactory.
                if (pSyncProblem.SyncErrorType == SyncErrorType.TooManyChanges && workspace.FullSyncStatus != FullSyncState.NeedNone)
                {
                    // reset old status - mandatory fullsync is done with this operation
                    workspace.FullSyncStatus = FullSyncState.NeedNone;
                    WorkspaceFactory.getInstance().Update(workspace);
                }
            }
        }

        /// <summary>
        /// Runs only when the workspace is SyncPaused and has recorded directories. Each recorded
        /// directory that still exists and has no files directly inside it is deleted without
        /// recursion, which also throws if it still has subdirectories. A failure on one directory
        /// is reported and the loop continues. The workspace's entry is then removed whatever
        /// happened, so directories that failed are not tried again.
        /// </summary>
        public static void cleanup(Workspace pWorkspace)
        {
            try
            {
                if (_dicWorkspaceDirectoriesToCleanup != null
                    && _dicWorkspaceDirectoriesToCleanup.ContainsKey(pWorkspace.Name)
                    && pWorkspace.SyncStatus == SyncState.SyncPaused)
                {
                    List<string> workspaceDirsToCleanup = _dicWorkspaceDirectoriesToCleanup[pWorkspace.Name];
                    foreach (string dir in workspaceDirsToCleanup)
                    {
                        try
                        {
                            if (Directory.Exists(dir))
                            {
                                string[] filesInDir = Directory.GetFiles(dir);
                                if (filesInDir.Length == 0)
                                {
                                    Directory.Delete(dir, false);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorReporter.report(LogCode.SyncProblemDirectoryCleanup, "Failed to cleanup syncproblem directories after sync.", ex);
                        }
                    }
                    _dicWorkspaceDirectoriesToCleanup.Remove(pWorkspace.Name);
                    log.Debug("Cleaned up SyncProblem Directories.");
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.report(LogCode.SyncProblemDirectoryCleanup, "Failed to cleanup syncproblem directories after sync.", ex);
            }
        }
    }
}
