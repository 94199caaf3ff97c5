/*
 * Turns requests that arrive through the DashboardApi into workspace, ignore and sync actions, and
 * moves each step onto the thread it must run on. initialize subscribes
 * DashboardApi_RequestReceived, which runs handleRequest on the main switcher. handleRequest picks
 * a handler by the request's Task string. A handler either returns its response, which
 * sendResponse then delivers on the GUI switcher, or returns null, as GetPrideRia does, and sends
 * its answer later from a task event. IgnoreTask turns existing user ignores on or off, and
 * disabling one schedules a full sync. LocalDiskSpaceTask disconnects or re-enables workspaces
 * when the disk space monitor reports a threshold change, and LocalReplicaTask removes active
 * workspaces' preferred paths from the list of free drive letters.
 */
using Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using ErrorHandling;
using Threading;
using LogCode = ErrorHandling.LogCode;

using BelnoZo.Business;
using BelnoZo.Business.DashboardApi;
using BelnoZo.Business.API;
using BelnoZo.Branding;
using Client.Vault;
using Client.Vault.Dashboard;
using Ignores;
using Sync;
using SyncLib.Client.Replica;
using SyncLib.DB;
using SyncLib.DB.Models.Info;
using IO;
using IO.Path;
using SyncType = BelnoZo.Business.SyncType;

namespace BelnoZo.Presentation
{
	public class DashboardApiTask
	{
        #region Private Static Members

        private static readonly ILog log = LogManager.GetClassLogger(typeof(DashboardApiTask));

        /// <summary>
        /// Window-message form name passed to DashboardApi.initialize: the brand's window handle
        /// text plus ".WndMsgForm", with every space removed afterwards. For example, a handle of
        /// "My App" gives "MyApp.WndMsgForm".
        /// </summary>
        private static readonly string _strWndMsgFormName = string.Format("{0}.WndMsgForm", BrandSettings.AppWndHandle).Replace(" ", "");

        #endregion

        /// <summary>
        /// Off the GUI thread, this method queues itself on the GUI switcher and returns at once,
        /// so the API may not be ready when the first call returns.
        /// </summary>
        public static void initialize()
        {
            // For Sane Thread Safety due to MainForm..
            TypeSafeAsyncThreadSwitcher lobjDelegate = new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.GuiSwitcher);
            if (lobjDelegate.SwitchRequired)
            {
                lobjDelegate.runAsync(new TypeSafeAsyncThreadSwitcher.func(initialize));
                return;
            }

            // The handler is subscribed before DashboardApi.initialize runs, and it stays
            // subscribed if that call throws; the exception is only logged, not rethrown.
            BelnoZo.Business.DashboardApi.DashboardApi.RequestReceived += DashboardApi_RequestReceived;
            try
            {
                BelnoZo.Business.DashboardApi.DashboardApi.initialize(_strWndMsgFormName);
            }
            catch (Exception ex)
            {
                log.Error("Failed to init DashboardApi: " + ex.Message);
            }
        }

        /// <summary>
        /// Like initialize, this method reposts itself asynchronously to the GUI thread when called
        /// from another thread, so the shutdown may happen after the caller returns.
        /// </summary>
        public static void shutDown()
        {
            // For Sane Thread Safety due to MainForm..
            TypeSafeAsyncThreadSwitcher lobjDelegate = new TypeSafeAsyncThreadSwitcher(ThreadSwitcherFactory.GuiSwitcher);
            if (lobjDelegate.SwitchRequired)
            {
                lobjDelegate.runAsync(new TypeSafeAsyncThreadSwitcher.func(shutDown));
                return;
            }

            BelnoZo.Business.DashboardApi.DashboardApi.shutDown();
        }

        #region Private Static Methods

        /// <summary>
        /// Raised by DashboardApi for every incoming request. handleRequest blocks this thread
        /// until the main-thread run returns, and only then is a response sent.
        /// </summary>
        static void DashboardApi_RequestReceived(IDashboardApiRequest pRequest)
        {
            log.Info(string.Format("Received Request with Task {0} from {1}. {2}", pRequest.Task, pRequest.RequestId.ToString(), Environment.NewLine));

            // A null response means the answer is sent asynchronously later, as in
            // handleGetPrideRia.
            IDashboardApiResponse lobjResponse = handleRequest(pRequest);
            if (lobjResponse != null)
            {
                sendResponse(lobjResponse);
            }
        }

        /// <summary>
        /// When called off the main thread, this method runs itself synchronously on the main
        /// switcher through run and returns that result. Task names are matched with an exact,
        /// case-sensitive string Equals.
        /// </summary>
        private static IDashboardApiResponse handleRequest(IDashboardApiRequest pRequest)
        {
            // For Sane Thread Safety due to MainForm...
            TypeSafeThreadSwitcher<IDashboardApiResponse, IDashboardApiRequest> lobjDelegate = new TypeSafeThreadSwitcher<IDashboardApiResponse, IDashboardApiRequest>(ThreadSwitcherFactory.MainSwitcher);
            if (lobjDelegate.SwitchRequired)
            {
                return lobjDelegate.run(new TypeSafeThreadSwitcher<IDashboardApiResponse, IDashboardApiRequest>.func(handleRequest), pRequest);
            }

            // Default answer kept when Task matches none of the six names. For example, a Task of
            // "sync" gets "Unknown Task sync Requested" with ApiError_InvalidTask.
            IDashboardApiResponse oResponse = new ErrorDashboardApiResponse(pRequest.RequestId, ApiStatusCode.ApiError_InvalidTask, string.Format("Unknown Task {0} Requested", pRequest.Task));
            try
            {
                if (pRequest.Task.Equals("GetActiveFileservers"))
                {
                    oResponse = handleGetActiveFileservers(pRequest);
                }
                else if (pRequest.Task.Equals("GetPrideRia"))
                {
                    oResponse = handleGetPrideRia(pRequest);
                }
                else if (pRequest.Task.Equals("Sync"))
                {
                    oResponse = handleSync(pRequest);
                }
                else if (pRequest.Task.Equals("AddUserIgnore"))
                {
                    oResponse = handleAddUserIgnore(pRequest);
                }
                else if (pRequest.Task.Equals("RemoveUserIgnore"))
                {
                    oResponse = handleRemoveUserIgnore(pRequest);
                }
                else if (pRequest.Task.Equals("RemoveUserIgnoreAndSync"))
                {
                    oResponse = handleRemoveUserIgnoreAndSync(pRequest);
                }
            }
            catch (Exception ex)
            {
                // Any exception from a handler lands here, including an InvalidCastException when
                // the request object does not match its Task. The caller gets a generic message,
                // and the details go to ErrorReportManager.
                oResponse = new ErrorDashboardApiResponse(pRequest.RequestId, ApiStatusCode.ApiError_Exception, "An error occurred while responding to the Request.");
                DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.DashboardApiGuiError, string.Format("An error occurred while responding to a DashboardApiRequest with Task {0}", pRequest.Task), ex);
            }
            return oResponse;
        }

        /// <summary>
        /// Reposts itself asynchronously to the GUI thread when needed, so it can be called from
        /// any thread, including the GetPrideRia task callback.
        /// </summary>
        private static void sendResponse(IDashboardApiResponse pResp)
        {
            TypeSafeAsyncThreadSwitcher<IDashboardApiResponse> lobjDelegate = new TypeSafeAsyncThreadSwitcher<IDashboardApiResponse>(ThreadSwitcherFactory.GuiSwitcher);
            if (lobjDelegate.SwitchRequired)
            {
                lobjDelegate.runAsync(new TypeSafeAsyncThreadSwitcher<IDashboardApiResponse>.func(sendResponse), pResp);
                return;
            }

            BelnoZo.Business.DashboardApi.DashboardApi.sendResponse(pResp);
            log.Info(string.Format("Response sent of type {0} to {1}. {2}{2}", pResp.GetType().Name, pResp.RequestId.ToString(), Environment.NewLine));
        }

        /// <summary>
        /// Resolves the fileserver by name, then the logged-on account with the highest permissions
        /// for it. A missing fileserver gives FileserverNotFound and a missing account gives
        /// AccountNotFound; neither case starts a task.
        /// </summary>
        private static IDashboardApiResponse handleGetPrideRia(IDashboardApiRequest pRequest)
        {
            GetPrideRiaDashboardApiRequest lobjRequest = (GetPrideRiaDashboardApiRequest)pRequest;

            BelnoZo.Business.Workspace lobjFileserver = BelnoZo.Business.WorkspaceFactory.getInstance().getByName(lobjRequest.FileserverName);
            if (lobjFileserver != null)
            {
                Account lobjAccount = AccountFactory.getInstance().getLoggedOnWithHighestPermissionsForWorkspace(lobjFileserver);
                if (lobjAccount != null)
                {

                    GetPrideRiaApiTask lobjTask = new GetPrideRiaApiTask(lobjAccount, lobjFileserver, lobjRequest.Path, lobjRequest.ExpiryDays, lobjRequest.ExpiryDownloads, lobjRequest.Notify, lobjRequest.AccessPassword, lobjRequest.Message, lobjRequest.AccessType, false)
                                                                            {
                                                                                RequestId = pRequest.RequestId
                                                                            };
                    // The handler is attached before sendAsync so that a fast completion cannot
                    // fire the event before anyone listens.
                    lobjTask.OnApiMsgHandled += GetPrideRiaTask_OnApiMsgHandled;
                    lobjTask.sendAsync();

                    // Null tells DashboardApi_RequestReceived to send nothing now; the answer is
                    // sent later from GetPrideRiaTask_OnApiMsgHandled, keyed by the RequestId
                    // copied onto the task.
                    return null;
                }
                else
                {
                    return new ErrorDashboardApiResponse(pRequest.RequestId, ApiStatusCode.ApiError_AccountNotFound, "No Account found that can send priderias for this fileserver.");
                }
            }
            return new ErrorDashboardApiResponse(pRequest.RequestId, ApiStatusCode.ApiError_FileserverNotFound, "The Fileserver was not found in the client.");
        }

        /// <summary>
        /// The handler is removed first, so a task that raises the event again does not send a
        /// second response. The original request is matched through the RequestId copied onto the
        /// task. A failed API call passes the task response's own Status and Message through
        /// unchanged.
        /// </summary>
        private static void GetPrideRiaTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetPrideRiaApiResponse> e)
        {
            GetPrideRiaApiTask lobjTask = (GetPrideRiaApiTask)sender;
            lobjTask.OnApiMsgHandled -= GetPrideRiaTask_OnApiMsgHandled;

            IDashboardApiResponse lobjResponse = null;
            if (e.Response.Success)
            {
                lobjResponse = new GetPrideRiaDashboardApiResponse(lobjTask.RequestId, 1, e.Response.PrideRia);
            }
            else
            {
                lobjResponse = new ErrorDashboardApiResponse(lobjTask.RequestId, e.Response.Status, e.Response.Message);
            }

            sendResponse(lobjResponse);
        }

        /// <summary>
        /// Builds one entry per initialized workspace. Each workspace has its own try, so a failing
        /// one is logged and left out while the others are still reported.
        /// </summary>
        private static IDashboardApiResponse handleGetActiveFileservers(IDashboardApiRequest pRequest)
        {
            GetActiveFileserversDashboardApiResponse lobjResponse = new GetActiveFileserversDashboardApiResponse(pRequest.RequestId, 1);
            foreach (BelnoZo.Business.Workspace lobjWorkspace in BelnoZo.Business.WorkspaceFactory.getInstance().getInitialized())
            {
                try
                {
                    string strFilepath = "";
                    // If no local replica exists for the workspace, reading CurrentPath below
                    // throws, and the catch drops only this workspace.
                    LocalReplica lobjLocalReplica = BelnoZo.Business.LocalReplicaFactory.getInstance().getByWorkspace(lobjWorkspace);
                    BelnoZo.Business.Account lobjAccount = AccountFactory.getInstance().getLoggedOnWithWriteAccessForWorkspace(lobjWorkspace, "");
                    
                    // Stays false only when a logged-on write account exists; in that case the
                    // file path stays empty as well.
                    bool blnReadOnly = false;
                    // Without a logged-on write account, a READ permission gives the first path by
                    // RelativePath order as the file path; either way the fileserver is marked
                    // read-only.
                    if (lobjAccount == null)
                    {
                        // For example, READ permissions on "b/docs" and "a/x" give "a/x". A
                        // workspace with no READ permission still counts as read-only, with an
                        // empty file path.
                        Permission lobjPerm = BelnoZo.Business.PermissionFactory.getInstance().getHighestPermissionsForWorkspace(lobjWorkspace)
                            .Where(p => p.AccessType == BelnoZo.Business.WorkspaceAccessType.READ)
                            .OrderBy(p => p.RelativePath).FirstOrDefault();
                        if (lobjPerm != null)
                        {
                            blnReadOnly = true;
                            strFilepath = lobjPerm.RelativePath;
                        }
                        else
                        {
                            blnReadOnly = true;
                        }
                    }

                    // CurrentPath is the replica's local path; the relative permission path, if
                    // any, goes separately in the last argument.
                    lobjResponse.addFileserver(lobjWorkspace.Name, lobjWorkspace.Label, lobjLocalReplica.CurrentPath, blnReadOnly, strFilepath);
                }
                catch (Exception ex)
                {
                    log.Error("An exception occurred while adding fileservers to the GetActiveFileserversDashboardApiResponse. This fileserver will not be added to teh response.");
                    log.Error(ex.Message);
                    log.Info(ex.StackTrace);
                }
            }
            return lobjResponse;
        }
        
		#region RemoveUserIgnore / AddUserIgnore / RemoveUserIgnoreAndSync

		/// <summary>
		/// When FileserverName is set, Pattern is used as given. Otherwise Pattern is treated as a
		/// full local path: it locates the workspace and is cut down to a path relative to the
		/// replica root. No ignore matching the pattern gives DashboardApiIgnoreNotRemoved, and an
		/// exception gives ApiError_Exception with the exception message.
		/// </summary>
		private static IDashboardApiResponse handleRemoveUserIgnore(IDashboardApiRequest pRequest)
		{
			RemoveUserIgnoreDashboardApiRequest lobjRequest = (RemoveUserIgnoreDashboardApiRequest)pRequest;

			string strPattern = lobjRequest.Pattern;

			// Find Fileserver by Name, either given by Fileserver or by Path...
			Workspace lobjWorkspace = null;
			if (string.IsNullOrEmpty(lobjRequest.FileserverName))
			{
				lobjWorkspace = WorkspaceFactory.getInstance().getByFilePath(lobjRequest.Pattern);
				if (lobjWorkspace != null)
				{
					LocalReplica lobjLocalReplica = LocalReplicaFactory.getInstance().getByWorkspace(lobjWorkspace);
					if (lobjLocalReplica != null)
					{
						// If no replica is found, the pattern stays absolute and is looked up in
						// the vault unchanged.
						strPattern = getRelativePath(strPattern, lobjLocalReplica.CurrentPath);
					}
				}
			}
			else
			{
				//get fileserver by name
				lobjWorkspace = WorkspaceFactory.getInstance().getByName(lobjRequest.FileserverName);
			}

			if (lobjWorkspace == null)
			{
				return new ErrorDashboardApiResponse(pRequest.RequestId, ApiStatusCode.ApiError_FileserverNotFound, "Fileserver not found.");
			}

			try
			{
				IDashboardVault lobjVault = BelnoZo.Business.VaultManager.GetVault(lobjWorkspace.Name);
				// Removal uses the ID of the ignore found by pattern, so only that one entry is
				// removed.
				if (lobjVault.Ignores.TryGetUserIgnore(strPattern, out IUserIgnore lobjUserIgnore))
				{
					lobjVault.Ignores.RemoveUserIgnore(lobjUserIgnore.ID);
				}
				else
				{
					return new ErrorDashboardApiResponse(pRequest.RequestId, ApiStatusCode.DashboardApiIgnoreNotRemoved, "No UserIgnore found that matched.");
				}
			}
			catch (Exception ex)
			{
				string strError = "Failed to remove an ignore for pattern " + strPattern + " on workspace: [" + lobjWorkspace.Name + "]: " + lobjWorkspace.Label + " --> " + ex.Message;
				log?.Error("Failed to remove an ignore for pattern " + strPattern + " on workspace: [" + lobjWorkspace.Name + "]: " + lobjWorkspace.Label + ".", ex);

				return new ErrorDashboardApiResponse(pRequest.RequestId, ApiStatusCode.ApiError_Exception, strError);
			}
			return new SuccessDashboardApiResponse(pRequest.RequestId);
		}

        /// <summary>
        /// Looks up the workspace and the pattern the same way as handleRemoveUserIgnore. Once a
        /// workspace is found, the result is always a success: a missing ignore is passed over and
        /// a failed removal is only logged, and the sync is requested in both cases.
        /// </summary>
        private static IDashboardApiResponse handleRemoveUserIgnoreAndSync(IDashboardApiRequest pRequest)
		{
			RemoveUserIgnoreAndSyncDashboardApiRequest lobjRequest = (RemoveUserIgnoreAndSyncDashboardApiRequest)pRequest;

			//Find Fileserver by Name, either given by Fileserver or by Path...
			string strPattern = lobjRequest.Pattern;
			Workspace lobjWorkspace = null;
			if (string.IsNullOrEmpty(lobjRequest.FileserverName))
			{
				lobjWorkspace = WorkspaceFactory.getInstance().getByFilePath(lobjRequest.Pattern);
				if (lobjWorkspace != null)
				{
					LocalReplica lobjLocalReplica = LocalReplicaFactory.getInstance().getByWorkspace(lobjWorkspace);
					if (lobjLocalReplica != null)
					{
						strPattern = getRelativePath(strPattern, lobjLocalReplica.CurrentPath);
					}
				}
			}
			else
			{
				//get fileserver by name
				lobjWorkspace = WorkspaceFactory.getInstance().getByName(lobjRequest.FileserverName);
			}

			if (lobjWorkspace == null)
			{
				return new ErrorDashboardApiResponse(pRequest.RequestId, ApiStatusCode.ApiError_FileserverNotFound, "Fileserver not found.");
			}

			try
			{
				IDashboardVault lobjVault = BelnoZo.Business.VaultManager.GetVault(lobjWorkspace.Name);
				if (lobjVault.Ignores.TryGetUserIgnore(strPattern, out IUserIgnore lobjUserIgnore))
				{
					lobjVault.Ignores.RemoveUserIgnore(lobjUserIgnore.ID);
				}
            }
			catch (Exception ex)
			{
				log?.Error("Failed to remove an ignore for pattern " + strPattern + " on workspace: [" + lobjWorkspace.Name + "]: " + lobjWorkspace.Label + ".", ex);
			}
            // The first placeholder receives the request's SyncDirection, not a file name.
            log.Info(string.Format("DashboardApi requested syncing changed file {0} on RemoveUserIgnoreAndSync on a file in Workspace {1}. Scheduling Sync!", lobjRequest.SyncDirection.ToString(), lobjWorkspace.Label));
            // Requests a sync without touching SyncStatus or FullSyncStatus, unlike handleSync.
            Syncer.sync(lobjWorkspace);
            return new SuccessDashboardApiResponse(pRequest.RequestId);
		}

		//converts a path with fileserver root directory to a path relative to the fileserver
		private static string getRelativePath(string pAbsolutePath, string pRootPath)
		{
			string strRelativePath = pAbsolutePath;
			if (pAbsolutePath.StartsWith(pRootPath))
			{
				strRelativePath = pAbsolutePath.Substring(pRootPath.Length);
				// Only a forward slash is stripped. With root "D:\Share", the path "D:\Share\docs"
				// becomes "\docs". A root that ends in '/' leaves nothing to strip.
				if (strRelativePath.StartsWith("/"))
				{
					strRelativePath = strRelativePath.Remove(0, 1);
				}
			}
			return strRelativePath;
		}

		/// <summary>
		/// Uses the same workspace and pattern lookup as the remove handlers. An ignore that
		/// already exists for the pattern is rejected with DashboardApiIgnoreNotAdded rather than
		/// added a second time.
		/// </summary>
		private static IDashboardApiResponse handleAddUserIgnore(IDashboardApiRequest pRequest)
		{
			AddUserIgnoreDashboardApiRequest lobjRequest = (AddUserIgnoreDashboardApiRequest)pRequest;

			//Find Fileserver by Name, either given by Fileserver or by Path...
			string strPattern = lobjRequest.Pattern;
			Workspace lobjWorkspace = null;
			if (string.IsNullOrEmpty(lobjRequest.FileserverName))
			{
				lobjWorkspace = WorkspaceFactory.getInstance().getByFilePath(lobjRequest.Pattern);
				if (lobjWorkspace != null)
				{
					LocalReplica lobjLocalReplica = LocalReplicaFactory.getInstance().getByWorkspace(lobjWorkspace);
					if (lobjLocalReplica != null)
					{
						strPattern = getRelativePath(strPattern, lobjLocalReplica.CurrentPath);
					}
				}
			}
			else
			{
				//get fileserver by name
				lobjWorkspace = WorkspaceFactory.getInstance().getByName(lobjRequest.FileserverName);
			}

			if (lobjWorkspace == null)
			{
				return new ErrorDashboardApiResponse(pRequest.RequestId, ApiStatusCode.ApiError_FileserverNotFound, "Fileserver not found.");
			}
			try
			{
				IDashboardVault lobjVault = BelnoZo.Business.VaultManager.GetVault(lobjWorkspace.Name);
				if (lobjVault.Ignores.TryGetUserIgnore(strPattern, out IUserIgnore lobjUserIgnore))
				{
					return new ErrorDashboardApiResponse(pRequest.RequestId, ApiStatusCode.DashboardApiIgnoreNotAdded, "UserIgnore already exists.");
				}
				// The request's Type and PatternType are converted to the Ignores enums by
				// explicit cast, so their numeric values must match those enums' members.
				lobjVault.Ignores.AddUserIgnore(strPattern, (Ignores.UserIgnoreType)lobjRequest.Type, (Ignores.UnisonIgnoreType)lobjRequest.PatternType, true);
			}
			catch (Exception ex)
			{
				string strError = "Failed to add an ignore for pattern " + strPattern + " on workspace: [" + lobjWorkspace.Name + "]: " + lobjWorkspace.Label + " --> " + ex.Message;
				log?.Error("Failed to add an ignore for pattern " + strPattern + " on workspace: [" + lobjWorkspace.Name + "]: " + lobjWorkspace.Label + ".", ex);
				return new ErrorDashboardApiResponse(pRequest.RequestId, ApiStatusCode.ApiError_Exception, strError);
			}
			return new SuccessDashboardApiResponse(pRequest.RequestId);
		}

		#endregion

		/// <summary>
		/// Without FileserverName, the workspace comes from the "Path" value of the first SyncPaths
		/// entry. An empty list or a missing key throws here, and handleRequest turns that into
		/// ApiError_Exception. A found workspace always gets Syncer.sync and a success response,
		/// whatever its state.
		/// </summary>
		private static IDashboardApiResponse handleSync(IDashboardApiRequest pRequest)
        {
            SyncDashboardApiRequest lobjRequest = (SyncDashboardApiRequest)pRequest;

            Workspace lobjWorkspace = null;
            if (string.IsNullOrEmpty(lobjRequest.FileserverName))
            {
                lobjWorkspace = WorkspaceFactory.getInstance().getByFilePath(lobjRequest.SyncPaths[0]["Path"]);
            }
            else
            {
                lobjWorkspace = WorkspaceFactory.getInstance().getByName(lobjRequest.FileserverName);
            }

            if (lobjWorkspace == null)
            {
                return new ErrorDashboardApiResponse(pRequest.RequestId, ApiStatusCode.ApiError_FileserverNotFound, "Fileserver not found.");
            }

            // Only a Connected workspace moves to SyncRequested; a workspace in any other sync
            // state keeps it.
            if (lobjWorkspace.SyncStatus == SyncState.Connected)
            {
                // Set Status to SyncRequested to trigger Sync ASAP..
                lobjWorkspace.SyncStatus = SyncState.SyncRequested;
            }

            // An already scheduled full sync takes precedence: neither a FullSync nor a PathSync
            // request changes anything further, and no path events are created.
            if (lobjWorkspace.FullSyncStatus == FullSyncState.Scheduled)
            {
                log.Info(string.Format("DashboardApi requested syncing changed files on Workspace {0}, but a Full Sync was already scheduled.)", lobjWorkspace.Label));
            }
            else if (lobjRequest.SyncType == SyncType.FullSync)
            {
                log.Info(string.Format("DashboardApi requested a Full Sync of Workspace {0} ==> Scheduling Sync)", lobjWorkspace.Label));
                lobjWorkspace.FullSyncStatus = FullSyncState.Scheduled;
            }
            else if (lobjRequest.SyncType == SyncType.PathSync)
            {
                log.Info(string.Format("DashboardApi requested syncing {0} changed files on Workspace {1}. Scheduling Sync!", lobjRequest.SyncPaths.Count,  lobjWorkspace.Label));

                LocalReplicaFactory.getInstance().getByWorkspace(lobjWorkspace);
                IClientLocalReplica lobjReplica = ReplicaManager.Get(lobjWorkspace.Name);
                // If the replica manager has no replica for the workspace name, the paths are
                // skipped without any error, and the sync below still runs.
                if (lobjReplica != null)
                {
                    foreach (Dictionary<string, string> dicSyncPath in lobjRequest.SyncPaths)
                    {
                        CreateEventForSyncPath(dicSyncPath, lobjReplica);
                    }
                }
            }

            Syncer.sync(lobjWorkspace);

            return new SuccessDashboardApiResponse(pRequest.RequestId);
        }

        /// <summary>
        /// Records one Updated change event for a single dashboard path. The node type comes from
        /// the archive when the path is known there, and is File otherwise. SyncDirection is parsed
        /// by enum name, case-sensitively. An unknown name, or any other failure, is logged and
        /// skips only this path, so the loop in handleSync goes on with the next one.
        /// </summary>
        private static void CreateEventForSyncPath(Dictionary<string, string> pSyncPath, IClientLocalReplica pLocalReplica)
        {
            try
            {
                IPath lobjPath = pLocalReplica.PathFactory.CreateFromRelativePath(pSyncPath["Path"]);
                bool blnRetrievedNode = pLocalReplica.Archive.TryGetNode(lobjPath, out INodeInfo lobjNodeInfo);
                NodeType lobjNodeType = NodeType.File;
                if (blnRetrievedNode)
                {
                    lobjNodeType = lobjNodeInfo.Type;
                }

                // The event is always recorded as Updated with normal priority, whatever the
                // actual change on disk was.
                ClientEventInfo lobjNodeEvent = new ClientEventInfo(lobjPath, EventType.Updated, lobjNodeType)
                {
                    SyncDirection = (SyncDirection)System.Enum.Parse(typeof(SyncDirection), pSyncPath["SyncDirection"]),
                    HighPriority = false,
                };
                pLocalReplica.ReplicaChanges.CreateEvent(lobjPath, lobjNodeEvent, true);
            }
            catch (Exception ex)
            {
                log.Error("DashboardApiTask: failed to create an event for path [" + pSyncPath["Path"] + "].", ex);
            }
        }

        #endregion
    }

    /// <summary>
    /// Changes an existing user ignore in the vault of the workspace given by its WorkspaceID. An
    /// unknown workspace makes either method return without any effect or log entry.
    /// </summary>
    public static class IgnoreTask
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(IgnoreTask));

        private static IWorkspaceFactory WorkspaceFactory => BelnoZo.Business.WorkspaceFactory.getInstance();

        public static void EnableIgnore(IUserIgnore pUserIgnore)
        {
            Workspace lobjWorkspace = WorkspaceFactory.GetObject(pUserIgnore.WorkspaceID);
            if (lobjWorkspace == null)
            {
                return;
            }

            try
            {
                IDashboardVault lobjVault = BelnoZo.Business.VaultManager.GetVault(lobjWorkspace.Name);
                // The flag is changed on the object before it is saved. If UpdateUserIgnore
                // throws, the object keeps active set to true while the failure is only logged.
                pUserIgnore.SetActive(true);
                lobjVault.Ignores.UpdateUserIgnore(pUserIgnore);
            }
            catch (Exception ex)
            {
                log?.Error("Failed to enable an ignore for pattern " + pUserIgnore.Pattern + " on workspace: [" + 
                    lobjWorkspace.Name + "]: " + lobjWorkspace.Label + ".", ex);
            }
        }

        /// <summary>
        /// Unlike EnableIgnore, this schedules a full sync so that paths the ignore had excluded
        /// are synced. The scheduling sits after the try, so it runs even when saving the ignore
        /// failed.
        /// </summary>
        public static void DisableIgnore(IUserIgnore pUserIgnore)
        {
            Workspace lobjWorkspace = WorkspaceFactory.GetObject(pUserIgnore.WorkspaceID);
            if (lobjWorkspace == null)
            {
                return;
            }

            try
            {
                IDashboardVault lobjVault = BelnoZo.Business.VaultManager.GetVault(lobjWorkspace.Name);
                pUserIgnore.SetActive(false);
                lobjVault.Ignores.UpdateUserIgnore(pUserIgnore);
            }
            catch (Exception ex)
            {
                log?.Error("Failed to disable an ignore for pattern " + pUserIgnore.Pattern + " on workspace: [" +
                    lobjWorkspace.Name + "]: " + lobjWorkspace.Label + ".", ex);
            }

            log.Info(string.Format("Disabled Ignore \"{0}\" for Workspace {1} ==> Initiate Full Sync", pUserIgnore.Pattern, lobjWorkspace.Label));
            lobjWorkspace.FullSyncStatus = FullSyncState.Scheduled;
            Syncer.sync(lobjWorkspace);
        }
    }

    /// <summary>
    /// init subscribes to the disk space monitor, applies the timer and threshold settings, and
    /// then starts monitoring each initialized workspace that has a local data location and no
    /// direct server link. The monitoring key is the workspace Name, which the handler later
    /// resolves with getByName.
    /// </summary>
    public class LocalDiskSpaceTask
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(LocalDiskSpaceTask));

        public static void init()
        {
            // Subscribed before any monitoring starts, so threshold events from the first checks
            // are not missed.
            DaldeNor.Singleton<LocalDiskSpaceMonitorManager>.Instance.LocalDiskSpaceChanged += monitor_ThresholdChanged;

            IO.filesystem.Monitor.LocalDiskSpaceSettings diskSettings = new IO.filesystem.Monitor.LocalDiskSpaceSettings()
            {
                ElapesInMinutes = Settings.LocalDiskSpaceTimer,
                LocalDiskSpaceThresholdPercentage = Settings.LocalDiskSpaceThresholdPercentage
            };

            DaldeNor.Singleton<LocalDiskSpaceMonitorManager>.Instance.UpdateSettings(diskSettings);

            // Start monitoring of all existing fileservers (if enabled)...
            foreach (BelnoZo.Business.Workspace lobjWorkspace in BelnoZo.Business.WorkspaceFactory.getInstance().getInitialized())
            {
                BelnoZo.Business.LocalReplica lobjLocalReplica = BelnoZo.Business.LocalReplicaFactory.getInstance().getByWorkspace(lobjWorkspace);
                if (lobjLocalReplica != null && !lobjLocalReplica.DirectServerLink && !string.IsNullOrEmpty(lobjLocalReplica.DataLocation))
                {
                    BelnoZo.Business.ReplicaWatcher.ReplicaWatcherFactory.getByWorkspace(lobjWorkspace.Name);
                    DaldeNor.Singleton<LocalDiskSpaceMonitorManager>.Instance.StartMonitoring(lobjWorkspace.Name, lobjLocalReplica.DataLocation, null);
                }
            }
        }

        // Triggered if the Threshold of Disk Space has Changed
        // This should send a Notification to the user and a message to the Notification Area to show that the user doesn't have enough diskspace..
        private static void monitor_ThresholdChanged(object sender, IO.filesystem.Monitor.LocalDiskSpaceChangedEventArgs e)
       {
           // When the threshold is reached, only workspaces whose Status is Connected are
           // disconnected. The warning notification with the disk root is sent once per event,
           // even if no workspace matched.
           if (e.ThresholdReached)   // True == Disk space has exceeded the Threshold..
            {
                foreach (string strLocation in e.AffectedLocations)
                {
                    Workspace lobjWorkspace = WorkspaceFactory.getInstance().getByName(strLocation);
                    if (lobjWorkspace != null && lobjWorkspace.Status == DriveState.Connected)
                    {
                        log.Info("Disconnecting " + strLocation + " because disk has not enough space left");

                        WorkspaceTask.getInstance().Disconnect(lobjWorkspace, SyncState.Error_LocalDiskTooSmall);
                        // Set after Disconnect so that the workspace ends up in
                        // Error_LocalDiskTooSmall, whatever status Disconnect itself left behind.
                        lobjWorkspace.SyncStatus = SyncState.Error_LocalDiskTooSmall;
                    }
                }

                // Send Notification..
                GUIManager.notify<Presentation.Notifications.LocalDiskSpaceWarningNotification>(new string[] { e.DiskRoot });
            }
            else // False = Disk is available (again)..
            {
                // Recovery also handles only workspaces whose Status is Connected. Each one is
                // marked ReadyToConnect, and Connect is called only when AutoReConnect is true.
                foreach (string strLocation in e.AffectedLocations)
                {
                    Workspace lobjWorkspace = WorkspaceFactory.getInstance().getByName(strLocation);
                    if (lobjWorkspace != null && lobjWorkspace.Status == DriveState.Connected)
                    {
                        log.Info(string.Format("Enable {0} disk to reconnect because it has sufficient space again. Will autoconnect: {1}", strLocation, lobjWorkspace.AutoConnect));

                        lobjWorkspace.SyncStatus = SyncState.ReadyToConnect;

                        if (lobjWorkspace.AutoReConnect)
                        {
                            WorkspaceTask.getInstance().Connect(lobjWorkspace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only removes the event handler; monitoring started in init is not stopped here.
        /// </summary>
        public static void stop()
        {
            DaldeNor.Singleton<LocalDiskSpaceMonitorManager>.Instance.LocalDiskSpaceChanged -= monitor_ThresholdChanged;
        }
    }

    /// <summary>
    /// Lazily created single instance: getInstance builds it on the first call and returns the same
    /// object after that.
    /// </summary>
    public class LocalReplicaTask
    {
        #region Singleton..

        private static LocalReplicaTask _objTask = null;

        private LocalReplicaTask()
        { }

        public static LocalReplicaTask getInstance()
        {
            if (_objTask == null)
            {
                _objTask = new LocalReplicaTask();
            }
            return _objTask;
        }

        #endregion

        #region Public Methods

        /// <summary>
        ///Get a list of unused Drive Letters
        /// </summary>
        /// <returns>List containing of unused drive letters</returns>
        public List<String> getUnusedDriveLetters()
        {
            // Starts from the drive letters the system reports as unused, then drops those that
            // active workspaces list as preferred paths, so two workspaces are not offered the
            // same letter.
            List<string> unusedDrives = Utilities.Drive.getUnusedDrives();

            // Remove already preferred drives..
            RemovePreferredPaths(unusedDrives);

            return unusedDrives;
        }

        /// <summary>
        /// Changes the given list in place. List.Remove deletes the first exactly equal string, so
        /// a PreferredPath is dropped only when it matches an entry's exact form; "E:" does not
        /// remove "E:\". Only workspaces returned by getActive are checked.
        /// </summary>
        public void RemovePreferredPaths(List<string> listUnusedDrives)
        {
            foreach (Workspace fileserver in WorkspaceFactory.getInstance().getActive())
            {
                // If we have a PreferredPath, remove it from the unused drives (it will refuse to connect, since there is another fileserver/workspace using this Path)...
                LocalReplica localReplica = LocalReplicaFactory.getInstance().getByWorkspace(fileserver);
                if (localReplica != null && !string.IsNullOrEmpty(localReplica.PreferredPath))
                {
                    listUnusedDrives.Remove(localReplica.PreferredPath);
                }
            }
        }
        #endregion
    }
}
