/*
 * Drives the sync problem form. On load it subscribes to workspace factory events and to each
 * vault's remaining-problem notification, then adds one row per vault problem with its possible
 * solutions and a suggested one, and closes the form when no vault has any. Later notifications
 * refresh one workspace at a time: rows still matching a vault problem are marked, unmatched
 * problems are added and unmarked rows are removed. Clicking solve applies each chosen solution,
 * syncs each touched workspace and closes the form, falling back to full syncs when something
 * throws. The closed handler detaches the factory and vault subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Problems.Sync;
using Client.Problems.Sync.Solution;
using Client.Vault.Dashboard;
using ErrorHandling;
using Ignores;
using IO;
using IO.Path;
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.SyncProblemSolutions;
using DaldeNor;
using Problems.Sync;
using SyncLib.DB;
using SyncLib.Shared.Utilities;
using Utilities;
// The solutions the form offers are the presentation's own (Client.Problems.Sync.Solution holds the ones solving).
using RenameLocalSyncProblemSolution = BelnoZo.Presentation.SyncProblemSolutions.RenameLocalSyncProblemSolution;
using RenameSyncProblemSolution = BelnoZo.Presentation.SyncProblemSolutions.RenameSyncProblemSolution;
using IgnoreSyncProblemSolution = BelnoZo.Presentation.SyncProblemSolutions.IgnoreSyncProblemSolution;

namespace BelnoZo.Presentation
{
    public class SyncProblemHandlerController : BaseController<ISyncProblemHandler, Presentation.FormInfo.SyncProblemHandlerFormInfo>
    {
        private static readonly Logging.ILog log = Logging.LogManager.GetClassLogger(typeof(SyncProblemHandlerController));

        /// <summary>
        /// Holds one removal action per vault subscribed in the load handler. Each action closes
        /// over the same handler delegate that was attached, so its -= finds and removes that
        /// handler. The closed handler runs these actions and then clears the list.
        /// </summary>
        private readonly List<Action> _vaultUnsubscribers = new List<Action>();

        #region Constructor

        public SyncProblemHandlerController(ISyncProblemHandler pGuiInterface) : base(pGuiInterface) { }

        public SyncProblemHandlerController(ISyncProblemHandler pGuiInterface, Presentation.FormInfo.SyncProblemHandlerFormInfo pFormInfo) : base(pGuiInterface, pFormInfo) { }

        #endregion

        #region BaseController implementation

        /// <summary>
        /// Only the form's own events are hooked here. The workspace factory and vault
        /// subscriptions are made in the load handler and undone in the closed handler.
        /// </summary>
        protected override void initialise()
        {
            //Add user events to the SyncProblemHandler GUI form.
            _GuiInterface.closeClicked += new ClickEventHandler(btnClose_Click);
            _GuiInterface.solveClicked += new ClickEventHandler(btnSolve_Click);
            _GuiInterface.moreInformationClicked += _GuiInterface_moreInformationClicked;
            _GuiInterface.openFileLocationClicked += _GuiInterface_openFileLocationClicked;

            //addTerminal events to SyncProblemhandler GUI form
            _GuiInterface.load += _GuiInterface_load;
            _GuiInterface.closed += _GuiInterface_closed;
        }

        private void _GuiInterface_openFileLocationClicked(IPath pSyncProblemPath)
        {
            // GetDirectoryName drops the last segment, so for C:\Vault\docs\a.txt the folder
            // C:\Vault\docs is opened. Any exception from reading the path or launching is
            // swallowed, and the click then does nothing.
            try
            {
                //NOTE:
                //We want to use Path.GetDirectoryName to remove the file from the absolute path.

                //We then use that directory as path to open with the explorer.exe (Browser.go(...))

                Utilities.Browser.go(System.IO.Path.GetDirectoryName(pSyncProblemPath.Absolute));
            }
            catch (Exception)
            {
                //Unable to open directory
            }
        }

        /// <summary>
        /// Problem types without a case here fall to the customer support address. Whatever
        /// Settings holds is handed straight to Browser.go.
        /// </summary>
        private void _GuiInterface_moreInformationClicked(GUISyncProblemType pSyncProblemType)
        {
            string snippetID = null;

            switch (pSyncProblemType)
            {
                case GUISyncProblemType.DuplicateNames:
                    snippetID = Settings.DuplicateFileNamesFAQUrl;
                    break;
                case GUISyncProblemType.InvalidCharacters:
                    snippetID = Settings.InvalidCharactersFAQUrl;
                    break;
                case GUISyncProblemType.TooManyCharacters:
                    snippetID = Settings.PathTooLongFAQUrl;
                    break;
                case GUISyncProblemType.Conflict:
                    snippetID = Settings.ConflictFAQUrl;
                    break;
                case GUISyncProblemType.QuotaExceeded:
                    snippetID = Settings.QuotaExceededFAQUrl;
                    break;
                default:
                    snippetID = Settings.CustomerSupportUrl;
                    break;
            }

            Utilities.Browser.go(snippetID);
        }

        /// <summary>
        /// Reverses the subscriptions made in initialise and load, so after closing, neither the
        /// workspace factory nor any vault notification calls back into this controller.
        /// </summary>
        void _GuiInterface_closed(IForm sender)
        {
            //Terminal events
            _GuiInterface.closeClicked -= btnClose_Click;
            _GuiInterface.solveClicked -= btnSolve_Click;

            _GuiInterface.load -= _GuiInterface_load;
            _GuiInterface.closed -= _GuiInterface_closed;

            #region Unsubscribe From Cached Factory Events

            //Factories
            WorkspaceFactory.ObjectsUpdated -= OnWorkspaceObjectUpdated;
            WorkspaceFactory.AllObjectsDeleted -= OnWorkspaceAllObjectsDeleted;
            WorkspaceFactory.ObjectsDeleted -= OnWorkspaceObjectDeleted;

            //Vaults
            foreach (Action unsubscribe in _vaultUnsubscribers)
            {
                unsubscribe();
            }
            // Clearing after running keeps the list limited to live subscriptions, so a later load
            // starts empty and a repeated close detaches nothing twice.
            _vaultUnsubscribers.Clear();

            #endregion
        }

        /// <summary>
        /// Fills the form once from every initialised workspace, then keeps it current through the
        /// factory events subscribed above and one notification handler per vault.
        /// </summary>
        void _GuiInterface_load()
        {
            #region Subscribe To Cached Factory Event

            //Factories
            WorkspaceFactory.ObjectsUpdated += OnWorkspaceObjectUpdated;
            WorkspaceFactory.AllObjectsDeleted += OnWorkspaceAllObjectsDeleted;
            WorkspaceFactory.ObjectsDeleted += OnWorkspaceObjectDeleted;

            #endregion

            // Becomes true only when some vault returns at least one problem. Workspaces whose
            // vault lookup throws KeyNotFoundException count as having none.
            bool foundSyncProblems = false;
            foreach (Workspace workspace in WorkspaceFactory.getInitialized())
            {
                // Declared inside the loop body, so each local handler below captures its own
                // vault rather than one variable shared by every pass.
                IDashboardVault vault;
                try
                {
                    vault = BelnoZo.Business.VaultManager.GetVault(workspace.Name);
                    // This handler captures the vault, so the handler can find the workspace again
                    // by name. It is unsubscribed in the closed handler.
                    void onRemainingSyncProblems(object o, SyncProblemsEventArgs args) => SyncProblems_NotifyRemainingSyncProblems(vault, args);
                    // The removal action is recorded right after subscribing and before GetAll
                    // runs, so even if GetAll throws, the handler is still detached on close.
                    vault.SyncProblems.NotifyRemainingSyncProblems += onRemainingSyncProblems;
                    _vaultUnsubscribers.Add(() => vault.SyncProblems.NotifyRemainingSyncProblems -= onRemainingSyncProblems);
                    // ToList takes a copy, so the loop below works on a fixed list while rows are
                    // being added.
                    List<IClientSyncProblem> ldSyncProblems = vault.SyncProblems.GetAll().ToList();

                    foreach (ISyncProblem objSyncProblem in ldSyncProblems)
                    {
                        foundSyncProblems = true;
                        NewAddAndDeterminSyncProblem(vault, objSyncProblem);
                    }
                }
                catch (KeyNotFoundException) { }
            }

            //no sync problems found, we can close the frame.
            if (!foundSyncProblems)
            {
                log.Info("Closing SyncProblemHandler form, there are no Sync problems requiring User Interaction...");
                _GuiInterface.Close();
            }
        }

        /// <summary>
        /// Maps the notifying vault back to its Workspace by name. If the factory no longer knows
        /// that name, the notification is dropped.
        /// </summary>
        private void SyncProblems_NotifyRemainingSyncProblems(IDashboardVault pVault, SyncProblemsEventArgs e)
        {
            Workspace vault = WorkspaceFactory.getByName(pVault.WorkspaceName);
            if (vault != null)
            {
                UpdateSyncProblemsForWorkspace(vault);
            }
        }

        /// <summary>
        /// The solution list is built first because the suggested solution is chosen from its
        /// entries. A conflict becomes a conflict row with both sides' event, size and modify date;
        /// any other error becomes a plain problem row.
        /// </summary>
        private void NewAddAndDeterminSyncProblem(IDashboardVault pVault, ISyncProblem pSyncProblem)
        {
            List<ISyncProblemSolution> lstPossibleSolutions = newGetPossibleSyncProblemSolutions(pSyncProblem, pVault);
            ISyncProblemSolution objSuggestedSolution = determineSuggestedSyncProblemSolution(pSyncProblem, lstPossibleSolutions);

            if (pSyncProblem.SyncError == SyncError.Conflict)
            {
                try
                {
                    // A problem flagged as Conflict that does not implement IConflictSyncProblem
                    // throws here. The error is reported and no row is added for it.
                    var conflict = (IConflictSyncProblem)pSyncProblem;

                    GUIFileEvent eventLocal = GetGUIFileEventType(conflict.LocalEventType, conflict.NodeType);
                    GUIFileEvent eventRemote = GetGUIFileEventType(conflict.RemoteEventType, conflict.NodeType);

                    _GuiInterface.AddConflict(pVault.WorkspaceLabel, pSyncProblem.Path, pSyncProblem.Path.Relative, eventLocal, eventRemote, conflict.LocalSize,
                        conflict.RemoteSize, conflict.LocalModifyDate.ToString(), conflict.RemoteModifyDate.ToString(), lstPossibleSolutions, objSuggestedSolution);
                }
                catch (Exception e)
                {
                    ErrorReportManager.Instance.Report(LogCode.SyncProblemHandlerFailedToConvertSyncProblemToConflictSyncProblem, 
                        $"Failed to convert the SyncProblem {pSyncProblem.ToString()} to a ConflictSyncProblem!", e);
                }
            }
            else
            {
                // SyncError is matched to GUISyncProblemType by member name through
                // ParseGUISyncProblemType, so a name with no counterpart becomes Unknown.
                GUISyncProblemType type = ParseGUISyncProblemType(pSyncProblem.SyncError.ToString());
                // The relative path fills both the file path and the unison path.
                // ChekIfProblemsNeedToBeAdded compares both fields against the same relative path,
                // so rows added here are recognised on the next refresh.
                _GuiInterface.AddSyncProblem(pVault.WorkspaceLabel, pSyncProblem.Path, pSyncProblem.Path.Relative, pSyncProblem.Path.Relative, type, lstPossibleSolutions, objSuggestedSolution);
            }
        }

        /// <summary>
        /// Move, Delete and Meta map regardless of node type. Modify maps only for a file or a
        /// directory. Any other node type, and any other event type, yields Unknown.
        /// </summary>
        private GUIFileEvent GetGUIFileEventType(EventType pEventType, NodeType pNodeType)
        {
            switch (pEventType)
            {
                case EventType.Modify:
                    if (pNodeType == NodeType.File) return GUIFileEvent.FileChanged;
                    else if (pNodeType == NodeType.Directory) return GUIFileEvent.FolderChanged;
                    break;
                case EventType.Move:
                    return GUIFileEvent.Move;
                case EventType.Delete:
                    return GUIFileEvent.Delete;
                case EventType.Meta:
                    return GUIFileEvent.Rights;
            }

            return GUIFileEvent.Unknown;
        }

        private void OnWorkspaceObjectUpdated(List<Workspace> arrObjects)
        {
            UpdateSyncProblemsForWorkspaces(arrObjects);
        }

        /// <summary>
        /// Only the rows carrying each deleted workspace's label are removed. The form itself stays
        /// open even if no rows remain.
        /// </summary>
        private void OnWorkspaceObjectDeleted(List<Workspace> arrObjects)
        {
            foreach (Workspace workspace in arrObjects)
            {
                _GuiInterface.RemoveAllFromWorkspace(workspace.Label);
            }
        }

        /// <summary>
        /// Losing every workspace closes the form, whereas a partial delete only removes rows.
        /// </summary>
        private void OnWorkspaceAllObjectsDeleted()
        {
            //Close
            _GuiInterface.Close();
        }

        private void UpdateSyncProblemsForWorkspaces(List<Workspace> arrObjects)
        {
            foreach (Workspace workspace in arrObjects)
            {
                UpdateSyncProblemsForWorkspace(workspace);
            }
        }

        /// <summary>
        /// Refreshes one workspace's rows from its vault. An empty vault list clears them.
        /// Otherwise the current rows are wrapped as markable so the add pass can tag those that
        /// still have a matching problem.
        /// </summary>
        private void UpdateSyncProblemsForWorkspace(Workspace pWorkspace)
        {
            // GetVault can throw here for an unknown workspace. Like load, such a workspace is
            // skipped.
            List<IClientSyncProblem> lstSyncProblems;
            try
            {
                lstSyncProblems = BelnoZo.Business.VaultManager.GetVault(pWorkspace.Name).SyncProblems.GetAll().ToList();
            }
            catch (KeyNotFoundException)
            {
                return;
            }

            if (lstSyncProblems.Count() == 0)
            {
                _GuiInterface.RemoveAllFromWorkspace(pWorkspace.Label);
            }
            else
            {
                // The add pass must run before the removal pass. The add pass marks each row that
                // still matches a vault problem, and the removal pass deletes every row left
                // unmarked, so swapping them would remove rows that are still valid.
                var failures = _GuiInterface.GetSyncProblems(pWorkspace.Label).Select(p => new Markable<SyncProblemData>(p)).ToList();
                var conflicts = _GuiInterface.GetSyncConflicts(pWorkspace.Label).Select(p => new Markable<SyncConflictData>(p)).ToList();

                // determine to add new problems
                ChekIfProblemsNeedToBeAdded(pWorkspace, lstSyncProblems, failures, conflicts);

                // determine if we need to remove failures/conflicts
                CheckIfProblemsNeedToBeRemoved(failures, conflicts);
            }
        }

        /// <summary>
        /// Any row the add pass did not mark has no matching vault problem any more. It is removed
        /// using the same fields it was stored with.
        /// </summary>
        private void CheckIfProblemsNeedToBeRemoved(List<Markable<SyncProblemData>> problems, List<Markable<SyncConflictData>> conflicts)
        {
            // remove unmarked problems
            List<Markable<SyncProblemData>> removableProblems = problems.Where(p => p.IsMarked == false).ToList();
            List<Markable<SyncConflictData>> removableConflicts = conflicts.Where(p => p.IsMarked == false).ToList();

            foreach (Markable<SyncProblemData> markable in removableProblems)
            {
                SyncProblemData failure = markable.Obj;
                _GuiInterface.RemoveSyncProblem(failure.WorspaceLabel, failure.SyncProblemPath, failure.FilePath, failure.UnisonFilePath, 
                    failure.SyncErrorType);
            }

            foreach (Markable<SyncConflictData> markable in removableConflicts)
            {
                SyncConflictData conflict = markable.Obj;
                _GuiInterface.RemoveConflict(conflict.WorspaceLabel, conflict.SyncProblemPath, conflict.FilePath, conflict.LocalEvent, conflict.RemoteEvent);
            }
        }

        /// <summary>
        /// Compares each vault problem with the rows already shown. A matching row is marked, and a
        /// problem with no matching row is added as a new row.
        /// </summary>
        private void ChekIfProblemsNeedToBeAdded(Workspace workspace, List<IClientSyncProblem> lstSyncProblems, IEnumerable<Markable<SyncProblemData>> problems, IEnumerable<Markable<SyncConflictData>> conflicts)
        {
            // The vault is fetched once and used for every problem that has to be added.
            IDashboardVault vault = BelnoZo.Business.VaultManager.GetVault(workspace.Name);

            foreach (IClientSyncProblem objSyncProblem in lstSyncProblems)
            {
                bool alreadyInGui = false; // if its already in gui we wont do addaction

                // Parsed for every problem, but only the non-conflict comparison uses it.
                GUISyncProblemType enmErrorType = ParseGUISyncProblemType(objSyncProblem.SyncError.ToString());
                
                if (objSyncProblem.SyncError != SyncError.Conflict)
                {
                    // Any stops at the first match, so at most one row is marked per problem. If
                    // the form held two identical rows, the second stays unmarked and the removal
                    // pass drops it.
                    alreadyInGui = problems.Any(p =>
                    {
                        // A failure row matches when its file path and unison path both equal the
                        // problem's relative path, and its type and workspace label also agree.
                        bool isProblem = p.Obj.FilePath == objSyncProblem.Path.Relative &&
                                         p.Obj.SyncErrorType == enmErrorType &&
                                         p.Obj.UnisonFilePath == objSyncProblem.Path.Relative &&
                                         p.Obj.WorspaceLabel == workspace.Label;
                        if (isProblem) p.Mark = true;
                        return isProblem;
                    });

                }
                else
                {
                    try
                    {
                        var conflict = (IConflictSyncProblem) objSyncProblem;
                        GUIFileEvent enmLocalEvent = GetGUIFileEventType(conflict.LocalEventType, conflict.NodeType);
                        GUIFileEvent enmRemoteEvent = GetGUIFileEventType(conflict.RemoteEventType, conflict.NodeType);
                        // Conflict rows match on relative path and the local and remote events
                        // only. Sizes and dates are not compared, so a conflict whose sizes
                        // changed keeps its existing row.
                        alreadyInGui = conflicts.Any(p =>
                        {
                            bool isProblem = p.Obj.FilePath == conflict.Path.Relative &&
                                            p.Obj.LocalEvent == enmLocalEvent &&
                                            p.Obj.RemoteEvent == enmRemoteEvent;
                            if (isProblem) p.Mark = true;
                            return isProblem;
                        });

                    }
                    catch (Exception e)
                    {
                        // alreadyInGui stays false after this, so NewAddAndDeterminSyncProblem is
                        // still called. It fails the same cast, reports again and adds no row.
                        ErrorReportManager.Instance.Report(LogCode.SyncProblemHandlerFailedToConvertSyncProblemToConflictSyncProblem,
                            $"Failed to convert the SyncProblem {objSyncProblem.ToString()} to a ConflictSyncProblem!", e);
                    }
                }


                if (!alreadyInGui)
                {
                    NewAddAndDeterminSyncProblem(vault, objSyncProblem);
                }

            }
        }

        private GUISyncProblemSolutionType determineSuggestedSyncProblemSolutionType(ISyncProblem pSyncProblem)
        {
            // Starting from Skip means any error, or any origin, without a case below is suggested
            // Skip.
            GUISyncProblemSolutionType solutionType = GUISyncProblemSolutionType.Skip;

            switch (pSyncProblem.SyncError)
            {
                case SyncError.AccessDenied:
                    solutionType = GUISyncProblemSolutionType.Ignore;
                    break;
                case SyncError.DuplicateName:
                    // For the three path errors the suggestion follows PathOrigin: Local gives
                    // RenameLocal, Remote gives RenameRemote, and any other origin keeps Skip.
                    switch (pSyncProblem.PathOrigin)
                    {
                        case PathOrigin.Local:
                            {
                                solutionType = GUISyncProblemSolutionType.RenameLocal;
                                break;
                            }
                        case PathOrigin.Remote:
                            {
                                solutionType = GUISyncProblemSolutionType.RenameRemote;
                                break;
                            }
                    }
                    break;
                case SyncError.InvalidPathName:
                    switch (pSyncProblem.PathOrigin)
                    {
                        case PathOrigin.Local:
                        {
                            solutionType = GUISyncProblemSolutionType.RenameLocal;
                            break;
                        }
                        case PathOrigin.Remote:
                        {
                            solutionType = GUISyncProblemSolutionType.RenameRemote;
                            break;
                        }
                    }
                    break;
                case SyncError.TooLongPathname:
                    switch (pSyncProblem.PathOrigin)
                    {
                        case PathOrigin.Local:
                        {
                            solutionType = GUISyncProblemSolutionType.RenameLocal;
                            break;
                        }
                        case PathOrigin.Remote:
                        {
                            solutionType = GUISyncProblemSolutionType.RenameRemote;
                            break;
                        }
                    }
                    break;
                case SyncError.Conflict:
                    try
                    {
                        // The local check comes first, so when both sides report Delete the
                        // suggestion is OverwriteLocalWithRemote. A conflict with no deletion on
                        // either side is suggested a local rename.
                        IConflictSyncProblem conflict = (IConflictSyncProblem) pSyncProblem;

                        //Check if either of them is delete, and Suggest the other one as solution (user wants to edit / change, naar still wants the change).
                        if (conflict.LocalEventType == EventType.Delete)
                        {
                            solutionType = GUISyncProblemSolutionType.OverwriteLocalWithRemote;
                        }
                        else if (conflict.RemoteEventType == EventType.Delete)
                        {
                            solutionType = GUISyncProblemSolutionType.OverwriteRemoteWithLocal;
                        }
                        else
                        {
                            solutionType = GUISyncProblemSolutionType.RenameLocal;
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorReportManager.Instance.Report(LogCode.SyncProblemHandlerFailedToConvertSyncProblemToConflictSyncProblem,
                            $"Failed to properly suggest a preferred syncproblem solution for a conflict: {Environment.NewLine}{pSyncProblem.ToString()}", e);
                        solutionType = GUISyncProblemSolutionType.Skip;
                    }
                    break;
                default:
                    solutionType = GUISyncProblemSolutionType.Skip;
                    break;
            }

            return solutionType;
        }

        /// <summary>
        /// Returns the first solution whose Type equals the suggested type. When nothing matches,
        /// returnValue ends on the last entry, which from newGetPossibleSyncProblemSolutions is the
        /// Skip solution. An empty list gives null.
        /// </summary>
        private ISyncProblemSolution determineSuggestedSyncProblemSolution(ISyncProblem pSyncProblem, List<ISyncProblemSolution> pSyncProblemSolutions)
        {
            GUISyncProblemSolutionType enmSolutionType = determineSuggestedSyncProblemSolutionType(pSyncProblem);

            ISyncProblemSolution returnValue = null;
            foreach (ISyncProblemSolution objSyncProblemSolution in pSyncProblemSolutions)
            {
                if (objSyncProblemSolution.Type == enmSolutionType)
                {
                    return objSyncProblemSolution;
                }

                // Example: AccessDenied suggests Ignore. If the ignore filter left Ignore out, the
                // list is only Skip, no entry matches, and Skip is returned.
                returnValue = objSyncProblemSolution;
            }

            return returnValue;
        }

        private void btnClose_Click()
        {
            _GuiInterface.Close();
        }

        /// <summary>
        /// Applies each chosen solution to the matching vault problem, syncs every touched
        /// workspace once, and then closes the form on both the normal and the error path.
        /// </summary>
        private void btnSolve_Click()
        {
            _GuiInterface.SetMessage(GUIMessageCode.SyncProblemHandlerInProgess, GUIKnightRiderType.Star);

            try
            {
                // Keys are the chosen solutions; values are the paths of the problems they solve.
                Dictionary<ISyncProblemSolution, IPath> solutions = _GuiInterface.GetSyncProblemsToSolve();
                List<BelnoZo.Business.Workspace> updatedWorkspaces = new List<Workspace>();

                List<IDashboardVault> vaults = VaultManager.GetAll();
                foreach (var item in solutions)
                {
                    Workspace workspace = null;

                    try
                    {
                        // The vault is chosen by comparing the path's root with the root of its
                        // local replica. If no vault matches, Find returns null, the next line
                        // throws, and the inner catch reports it with no workspace to resync.
                        IDashboardVault vault = vaults.Find(v => v.LocalReplica.Root.Path.Root == item.Value.Root);
                        IClientSyncProblem objSyncProblem;

                        // When no problem is stored under the path, this item does nothing and its
                        // workspace is not queued for syncing.
                        if (vault.SyncProblems.TryGetSyncProblemByPath(item.Value, out objSyncProblem))
                        {
                            workspace = WorkspaceFactory.getByName(vault.WorkspaceName);

                            switch (item.Key.Type)
                            {
                                // Overwriting local and deleting local both resolve the conflict
                                // toward the remote copy: a Conflict solution with Remote elected.
                                case GUISyncProblemSolutionType.OverwriteLocalWithRemote:
                                case GUISyncProblemSolutionType.DeleteLocal:
                                {
                                    var solutionInfo = new SyncProblemSolutionInfo(SyncProblemSolutionType.Conflict);
                                    solutionInfo.SetElectedOrigin(PathOrigin.Remote);
                                    objSyncProblem.SetSolutionInfo(solutionInfo);
                                    objSyncProblem.Solve(false);

                                    break;
                                }
                                    
                                // Mirror of the case above: overwriting remote and deleting remote
                                // both elect the Local origin.
                                case GUISyncProblemSolutionType.OverwriteRemoteWithLocal:
                                case GUISyncProblemSolutionType.DeleteRemote:
                                {
                                    var solutionInfo = new SyncProblemSolutionInfo(SyncProblemSolutionType.Conflict);
                                    solutionInfo.SetElectedOrigin(PathOrigin.Local);
                                    objSyncProblem.SetSolutionInfo(solutionInfo);
                                    objSyncProblem.Solve(false);

                                    break;
                                }
                                    

                                case GUISyncProblemSolutionType.RenameRemote:
                                {
                                    var renameSolution = (IRenameSyncProblemSolution)item.Key;
                                    SyncProblemSolutionInfo solutionInfo = new SyncProblemSolutionInfo(SyncProblemSolutionType.Rename);
                                    // The new name keeps the problem's parent folder. A parent of
                                    // docs with the new name b.txt gives docs joined with b.txt,
                                    // and an empty parent relative path gives just b.txt. The full
                                    // path is then built by the local replica's path factory.
                                    string newRelativeName = System.IO.Path.Combine(objSyncProblem.Path.Parent.Relative, renameSolution.NewFilename);
                                    IPath newPath = vault.LocalReplica.PathFactory.CreateFromRelativePath(newRelativeName);
                                    solutionInfo.SetSolutionPath(newPath);
                                    objSyncProblem.SetSolutionInfo(solutionInfo);
                                    objSyncProblem.Solve(false);

                                    //rename remote ... local file with issue/problem needs to Full sync to get retrieved to local.
                                    log?.Info($"Solved [{objSyncProblem.SyncError}] SyncProblem on path [{objSyncProblem.Path.Relative}] with option Rename (remote) --> will FullSync to retrieve this new remote change.");
                                    workspace.FullSyncStatus = FullSyncState.Scheduled;

                                    break;
                                }

                                case GUISyncProblemSolutionType.RenameLocal:
                                {
                                    var renameSolution = (IRenameSyncProblemSolution)item.Key;
                                    // Unlike the remote rename, this uses the RenameLocal solution
                                    // type and schedules no full sync.
                                    SyncProblemSolutionInfo solutionInfo = new SyncProblemSolutionInfo(SyncProblemSolutionType.RenameLocal);
                                    string newRelativeName = System.IO.Path.Combine(objSyncProblem.Path.Parent.Relative, renameSolution.NewFilename);
                                    IPath newPath = vault.LocalReplica.PathFactory.CreateFromRelativePath(newRelativeName);
                                    solutionInfo.SetSolutionPath(newPath);
                                    objSyncProblem.SetSolutionInfo(solutionInfo);
                                    objSyncProblem.Solve(false);

                                    break;
                                }
                                    

                                case GUISyncProblemSolutionType.Ignore:
                                {
                                    objSyncProblem.SetSolutionInfo(new SyncProblemSolutionInfo(SyncProblemSolutionType.Ignore));
                                    objSyncProblem.Solve(false);

                                    break;
                                }

                                case GUISyncProblemSolutionType.Skip:
                                {
                                    //Leave problem as it is including solved flag
                                    objSyncProblem.SetSolutionInfo(new SyncProblemSolutionInfo(SyncProblemSolutionType.Retry));
                                    // Skip still goes through Solve, with a Retry solution.
                                    objSyncProblem.Solve(false);
                                    break;
                                }
                                // Any other type leaves the problem untouched, but its workspace
                                // is still queued for syncing below.
                                default:
                                {
                                    break;
                                }
                            }

                            // Contains keeps each workspace once, so several solved problems in
                            // one workspace lead to a single sync.
                            if (!updatedWorkspaces.Contains(workspace))
                            {
                                updatedWorkspaces.Add(workspace);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one item is reported and does not stop the loop. If its
                        // workspace was already found, that workspace alone gets a full sync
                        // scheduled and started right away.
                        ErrorReportManager.Instance.Report(LogCode.SyncProblemHandlerFailedToSolveSyncProblems, "An error occurred while solving a sync problem. A new FullSync will be scheduled.", ex);
                        if (workspace != null)
                        {
                            workspace.FullSyncStatus = FullSyncState.Scheduled;
                            Syncer.sync(workspace);
                        }
                    }
                }

                #region Sync all remaining tasks

                // Each distinct workspace queued above is synced once, after every solution has
                // been applied.
                foreach (var updatedWorkspace in updatedWorkspaces)
                {
                    log.Info($"User solved some SyncProblems: Sync {updatedWorkspace.Label}");
                    Syncer.sync(updatedWorkspace);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Reached when reading the choices, listing the vaults or a final sync throws.
                // Every initialised workspace is then scheduled for a full sync and synced, and
                // errors while doing so are swallowed.
                ErrorReportManager.Instance.Report(LogCode.SyncProblemHandlerFailedToSolveSyncProblems, "An error occurred while solving sync problems. A new FullSync will be scheduled on all Fileservers.", ex);
                _GuiInterface.SetMessage(LogCode.SyncProblemHandlerFailedToSolveSyncProblems, GUIKnightRiderType.Error);

                try
                {
                    log.Error("Syncproblem handler faild, will Full Sync all vaults.", ex);
                    foreach (Workspace workspace in WorkspaceFactory.getInitialized())
                    {
                        workspace.FullSyncStatus = FullSyncState.Scheduled;
                        Syncer.sync(workspace);
                    }
                }
                catch (Exception) { }
            }

            // Both the normal path and the error path end here, so the form closes once solving
            // has been attempted.
            _GuiInterface.ClearMessage();

            _GuiInterface.Close();
        }

        /// <summary>
        /// The error-specific entries come first, then Ignore if allowed, then Skip, so Skip is
        /// always the last entry that determineSuggestedSyncProblemSolution falls back to.
        /// </summary>
        protected List<BelnoZo.Presentation.Interfaces.ISyncProblemSolution> newGetPossibleSyncProblemSolutions(ISyncProblem pSyncProblem, IDashboardVault pVault)
        {
            List<ISyncProblemSolution> possibleSolutions = new List<ISyncProblemSolution>();

            switch (pSyncProblem.SyncError)
            {
                case SyncError.DuplicateName:
                case SyncError.InvalidPathName:
                case SyncError.TooLongPathname:
                    switch (pSyncProblem.PathOrigin)
                    {
                        // An origin other than Local or Remote adds no rename option, leaving only
                        // Ignore and Skip.
                        case PathOrigin.Local:
                            possibleSolutions.Add(new RenameLocalSyncProblemSolution(pSyncProblem, pVault.LocalReplica));
                            break;
                        case PathOrigin.Remote:
                            possibleSolutions.Add(new RenameSyncProblemSolution(pSyncProblem, pVault.LocalReplica));
                            break;
                    }
                    break;
                case SyncError.Conflict:
                    try
                    {
                        var conflict = (IConflictSyncProblem) pSyncProblem;

                        // If the local side deleted, the choices are to restore it from remote or
                        // to delete remote as well; a remote delete gets the mirror pair. If
                        // neither side deleted, a local rename is offered alongside both
                        // overwrites.
                        if (conflict.LocalEventType == EventType.Delete)
                        {
                            possibleSolutions.Add(new OverwriteLocalSyncProblemSolution());
                            possibleSolutions.Add(new DeleteRemoteSyncProblemSolution());
                        }
                        else if (conflict.RemoteEventType == EventType.Delete)
                        {
                            possibleSolutions.Add(new OverwriteRemoteSyncProblemSolution());
                            possibleSolutions.Add(new DeleteLocalSyncProblemSolution());
                        }
                        else
                        {
                            possibleSolutions.Add(new RenameLocalSyncProblemSolution(pSyncProblem, pVault.LocalReplica));
                            possibleSolutions.Add(new OverwriteLocalSyncProblemSolution());
                            possibleSolutions.Add(new OverwriteRemoteSyncProblemSolution());
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorReportManager.Instance.Report(LogCode.SyncProblemHandlerFailedToConvertSyncProblemToConflictSyncProblem,
                            $"Failed to properly add syncproblem solutions for a conflict: {Environment.NewLine}{pSyncProblem.ToString()}", e);
                    }
                    break;
            }


            // Starts true, so a filter error reported in the catch below still leaves Ignore
            // offered.
            bool addIgnoreSyncProblemSolution = true;
            try
            {
                if (pSyncProblem != null)
                {
                    // The problem's relative path is passed through the replica's ignore filter in
                    // Exclude mode. An empty result leaves the Ignore option out.
                    if (pVault.LocalReplica.IgnoreFilter.Filter(new List<IPath> {pSyncProblem.Path}, p => p.Relative, FilterMode.Exclude).Count() == 0)
                    {
                        addIgnoreSyncProblemSolution = false;
                    }
                }
            }
            catch (Exception e)
            {
                ErrorReportManager.Instance.Report(LogCode.SyncProblemHandlerFailedToConvertSyncProblemToConflictSyncProblem,
                    $"Failed to properly detect whether we need to add ignoreSyncproblemSolution or not: {Environment.NewLine}{pSyncProblem.ToString()}", e);
            }

            if (addIgnoreSyncProblemSolution)
            {
                possibleSolutions.Add(new IgnoreSyncProblemSolution());
            }

            possibleSolutions.Add(new SkipSyncProblemSolution());

            return possibleSolutions;
        }

        /// <summary>
        /// True when the solution's Type equals the suggested type, which is recomputed on every
        /// call.
        /// </summary>
        protected bool isPreferredSyncProblemSolution(ISyncProblem pSyncProblem, ISyncProblemSolution pSyncProblemSolution)
        {
            return (pSyncProblemSolution.Type == determineSuggestedSyncProblemSolutionType(pSyncProblem));
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here and also accepts a numeric string, which parses
        /// without error even when no member has that value. A name with no matching member throws
        /// and is turned into Unknown with a warning.
        /// </summary>
        private GUISyncProblemType ParseGUISyncProblemType(string pValue)
        {
            try
            {
                return (GUISyncProblemType) Enum.Parse(typeof(GUISyncProblemType), pValue);
            }
            catch (Exception)
            {
                log.Warn("Could not parse value [" + pValue + "] to a GUISyncProblemType: probably missing Enum value?. Returning type Unknown");
                return GUISyncProblemType.Unknown;
            }
        }

        #endregion
    }
}
