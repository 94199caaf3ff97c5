/*
 * Keeps a process-wide, static registry of sync problems grouped by workspace and decides which of
 * them to show the user. Both creation methods first look a problem up by its sync path across all
 * workspaces. An existing entry has its error count raised, and a plain problem that becomes a
 * conflict is replaced by a ConflictSyncProblem that carries the count forward. New problems with
 * an Unknown error are classified from their file path. The filter hides virus problems, and hides
 * recoverable and directory-conflict problems until their count reaches
 * Settings.MaxFilePathSyncErrorCount.
 */
using System;

using Utilities;
using Utilities.ErrorReporting;

using System.IO;

using System.Collections.Generic;
namespace BelnoZo.Business
{
    public class SyncProblemManager
    {
        /// <summary>
        /// Keyed by Workspace equality; each list is the live store for that workspace, and since
        /// both creation methods look a path up first, a path gets one entry through them.
        /// </summary>
        private static Dictionary<Workspace, List<SyncProblem>> _dicWorkspaceSyncProblems = new Dictionary<Workspace, List<SyncProblem>>();
        /// <summary>
        /// Returns the dictionary itself, so changes made by callers alter the registry.
        /// </summary>
        public static Dictionary<Workspace, List<SyncProblem>> WorkspaceSyncProblems
        {
            get
            {
                return _dicWorkspaceSyncProblems;
            }
        }

        public static SyncProblem CreateIfNotExists(Workspace pWorkspace
            , SyncLib.DB.Models.Event pSyncPath
            , Problems.Sync.SyncError pErrorType)
        {
            // The lookup is by sync path alone, so an existing problem is returned even if it is
            // stored under a workspace other than pWorkspace.
            SyncProblem objSyncProblem = getBySyncPath(pSyncPath);
            if (objSyncProblem != null)
            {
                objSyncProblem.SyncErrorCount += 1;
                // The error type only moves from Unknown to a specific one; for example, an
                // Unknown problem at count 2 hit with LocalPermissionDenied becomes
                // LocalPermissionDenied at count 3, while a specific type is never replaced.
                if (pErrorType != Problems.Sync.SyncError.Unknown
                    && objSyncProblem.SyncError == Problems.Sync.SyncError.Unknown)
                {
                    objSyncProblem.SyncError = pErrorType;
                }

                return objSyncProblem;
            }


            objSyncProblem = new SyncProblem(pWorkspace, pSyncPath, pErrorType);

            // Only an Unknown error is reclassified from the file path; a specific type passed in
            // is kept.
            if (pErrorType == Problems.Sync.SyncError.Unknown)
            {
                objSyncProblem.SyncError = detectSyncErrorType(objSyncProblem.FilePath);
            }

            if (!_dicWorkspaceSyncProblems.ContainsKey(pWorkspace))
            {
                List<SyncProblem> lstSyncProblem = new List<SyncProblem>();
                _dicWorkspaceSyncProblems.Add(pWorkspace, lstSyncProblem);
            }
            _dicWorkspaceSyncProblems[pWorkspace].Add(objSyncProblem);

            return objSyncProblem;
        }

        public static ConflictSyncProblem CreateConflictIfNotExists(Workspace pWorkspace
            , SyncLib.DB.Models.Event pSyncPath
            , string pLocalEvent
            , string pRemoteEvent
            , long pLocalSize
            , long pRemoteSize
            , string pLocalDstamp
            , string pRemoteDstamp)
        {
            int intLastSyncErrorCount = 0;
            SyncProblem objSyncProblem = getBySyncPath(pSyncPath);
            // A problem already marked Conflict is updated in place with the latest local and
            // remote details, and its count goes up by one.
            if (objSyncProblem != null
                && objSyncProblem.SyncError == Problems.Sync.SyncError.Conflict)
            {
                ConflictSyncProblem objConflictSyncProblem = (objSyncProblem as ConflictSyncProblem);
                objConflictSyncProblem.SyncErrorCount += 1;
                objConflictSyncProblem.update(pLocalDstamp, pLocalSize, pLocalEvent
                    , pRemoteDstamp, pRemoteSize, pRemoteEvent);
                return objConflictSyncProblem;
            }
            // A non-conflict problem for the same path is removed and its count plus one carries
            // over to the replacement, so 4 becomes 5; with no earlier problem, the new conflict
            // starts at 0.
            if (objSyncProblem != null)
            {
                intLastSyncErrorCount = objSyncProblem.SyncErrorCount + 1;
                delete(objSyncProblem);
            }
            ConflictSyncProblem objNewConflictSyncProblem = new ConflictSyncProblem(pWorkspace, pSyncPath
                , pLocalDstamp
                , pLocalSize
                , pLocalEvent
                , pRemoteDstamp
                , pRemoteSize
                , pRemoteEvent);
            objNewConflictSyncProblem.SyncErrorCount = intLastSyncErrorCount;

            if (!_dicWorkspaceSyncProblems.ContainsKey(pWorkspace))
            {
                List<SyncProblem> lstSyncProblem = new List<SyncProblem>();
                _dicWorkspaceSyncProblems.Add(pWorkspace, lstSyncProblem);
            }
            _dicWorkspaceSyncProblems[pWorkspace].Add(objNewConflictSyncProblem);

            return objNewConflictSyncProblem;
        }

        /// <summary>
        /// Linear search over every workspace list that returns the first problem whose SyncPath
        /// equals pSyncPath; a null pSyncPath throws.
        /// </summary>
        protected static SyncProblem getBySyncPath(SyncLib.DB.Models.Event pSyncPath)
        {
            foreach (List<SyncProblem> lstSyncProblem in _dicWorkspaceSyncProblems.Values)
            {
                foreach (SyncProblem objSyncProblem in lstSyncProblem)
                {
                    if (pSyncPath.Equals(objSyncProblem.SyncPath))
                    {
                        return objSyncProblem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the stored list itself when present; the empty list returned otherwise is not
        /// added to the registry.
        /// </summary>
        protected static List<SyncProblem> getByWorkspace(Workspace pWorkspace)
        {
            if (_dicWorkspaceSyncProblems.ContainsKey(pWorkspace))
            {
                return _dicWorkspaceSyncProblems[pWorkspace];
            }
            return new List<SyncProblem>();
        }

        public static List<SyncProblem> getProblemsRequiringUserInteractionForWorkspace(Workspace objWS)
        {
            List<SyncProblem> lstSyncProblem = getByWorkspace(objWS);
            List<SyncProblem> lstProblemsToShowUser = new List<SyncProblem>();

            foreach (SyncProblem objSyncProblem in lstSyncProblem)
            {
                try
                {
                    // Virus problems are never returned by this method.
                    if (objSyncProblem.SyncError != Problems.Sync.SyncError.Virus)
                    {
                        // These are recoverale problems, they do not require user interaction
                        if ((objSyncProblem.SyncError == Problems.Sync.SyncError.Unknown
                            || objSyncProblem.SyncError == Problems.Sync.SyncError.LocalPermissionDenied)
                            && objSyncProblem.SyncErrorCount < Settings.MaxFilePathSyncErrorCount)
                        {
                            continue;
                        }

                        // A conflict counts as a directory conflict when either side's event is
                        // ChangedDirectory; the cast expects Conflict problems to be
                        // ConflictSyncProblem instances, and if one is not, the exception is
                        // reported below and that problem is skipped.
                        bool blnIsDirectoryConflict = false;
                        // check to see if the conflict is because of a directory
                        if (objSyncProblem.SyncError == Problems.Sync.SyncError.Conflict)
                        {
                            ConflictSyncProblem objConflictSyncProblem = (ConflictSyncProblem)objSyncProblem;
                            if (objConflictSyncProblem.RemoteEvent == FileEvent.ChangedDirectory
                                || objConflictSyncProblem.LocalEvent == FileEvent.ChangedDirectory)
                            {
                                blnIsDirectoryConflict = true;
                            }
                        }
                        // silently ignore directory conflicts within the limit
                        if (!blnIsDirectoryConflict || objSyncProblem.SyncErrorCount >= Settings.MaxFilePathSyncErrorCount)
                        {
                            // Everything else is returned: non-directory conflicts, other specific
                            // errors, and recoverable or directory problems once SyncErrorCount
                            // reaches the limit; with a limit of 3, an Unknown problem at count 2
                            // is hidden and at count 3 is shown.
                            lstProblemsToShowUser.Add(objSyncProblem);
                        }
                    }
                }
                catch (Exception objE)
                {
                    ErrorReporter.report(LogCode.SyncProblemForeachFailed
                        , "The SyncProblemFactory ran into problems while looping over the colection of CachedObjects for getProblemsRequiringUserInteractionForWorkspace."
                        , objE);
                }
            }
            return lstProblemsToShowUser;
        }

        public static void deleteByWorkspace(Workspace pWorkspace)
        {
            if (_dicWorkspaceSyncProblems.ContainsKey(pWorkspace))
            {
                _dicWorkspaceSyncProblems.Remove(pWorkspace);
            }
        }

        /// <summary>
        /// Walks the list backwards so that RemoveAt does not shift entries not yet visited;
        /// problems whose SyncPath is null are kept.
        /// </summary>
        public static void deleteByWorkspaceAndSyncPathStatus(Workspace pWorkspace, SyncLib.DB.SyncStatus pSyncStatus)
        {
            if (_dicWorkspaceSyncProblems.ContainsKey(pWorkspace))
            {
                int count = _dicWorkspaceSyncProblems[pWorkspace].Count - 1;
                for (int i = count; i >= 0; i--)
                {
                    SyncProblem objSyncProblem = _dicWorkspaceSyncProblems[pWorkspace][i];
                    if (objSyncProblem.SyncPath != null
                        && objSyncProblem.SyncPath.GetSyncStatus() == pSyncStatus)
                    {
                        _dicWorkspaceSyncProblems[pWorkspace].RemoveAt(i);
                    }
                }
            }
        }

        public static void deleteAll()
        {
            _dicWorkspaceSyncProblems.Clear();
        }

        /// <summary>
        /// Removes the problem from every workspace list holding it; changing a list does not
        /// change the dictionary's keys, so the key enumeration stays valid. Remove drops only the
        /// first occurrence in each list.
        /// </summary>
        public static void delete(SyncProblem objSyncProblem)
        {
            foreach (Workspace objWorkspace in _dicWorkspaceSyncProblems.Keys)
            {
                if (_dicWorkspaceSyncProblems[objWorkspace].Contains(objSyncProblem))
                {
                    _dicWorkspaceSyncProblems[objWorkspace].Remove(objSyncProblem);
                }
            }
        }

        /// <summary>
        /// Compares the text forms of the Guids and returns the first match across all workspaces,
        /// or null.
        /// </summary>
        public static SyncProblem getByID(Guid pID)
        {
            foreach (KeyValuePair<Workspace, List<SyncProblem>> lstSyncProblemsEntry in _dicWorkspaceSyncProblems)
            {
                foreach (SyncProblem objSyncProblem in lstSyncProblemsEntry.Value)
                {
                    if (objSyncProblem.ID.ToString().Equals(pID.ToString()))
                    {
                        return objSyncProblem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns InvalidCharacters when the name holds any character from
        /// Path.GetInvalidPathChars, whose contents depend on the platform, or ends with a dot, as
        /// in "report."; otherwise returns Unknown. A null name throws.
        /// </summary>
        private static Problems.Sync.SyncError detectSyncErrorType(string pFileName)
        {
            foreach (char objInvalidPathCharacter in Path.GetInvalidPathChars())
            {
                if (pFileName.Contains(objInvalidPathCharacter.ToString()))
                {
                    return Problems.Sync.SyncError.InvalidCharacters;
                }
            }
            if (pFileName.EndsWith("."))
            {
                return Problems.Sync.SyncError.InvalidCharacters;
            }

            return Problems.Sync.SyncError.Unknown;
        }
    }
}
