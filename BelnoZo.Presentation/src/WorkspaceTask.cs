/*
 * Manages a synchronized workspace on the client through its whole life. It activates the
 * workspace from stored access entries, creates its local replica and synchronizer records, and
 * opens it. It then connects it to scheduled syncing and later closes or removes it again.
 * Activation reuses a key from an existing access entry, asks for a password when only a
 * logged-off account holds one, or runs setup with a newly generated key and then calls Open. Open
 * prepares the replica, runs the replica's Open on a background task, and hands the outcome to
 * continueOpen. continueOpen builds the replica and vault, starts monitoring and connects. Connect
 * attaches a sync timer whose SyncTimer_Elapsed handler decides whether a sync is scheduled, while
 * Close and removeWorkspace tear these pieces down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using BelnoZo.Business;
using DaldeNor;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces.Properties;
using System.Xml;
using Logging;
using BelnoZo.Presentation.Notifications;
using Utilities;
using Ignores;
using Vault;
using AccessControl.Client;
using Client.Accounts;
using Client.Ignores;
using Client.Vault.Dashboard;
using SyncLib.Client.DB;
using DB.Data.Connection;
using SyncLib.Client.Replica;
using SyncLib.FilesystemChanges;
using SyncLib.Client.Syncing;
using SyncLib.DB;
using SyncLib.DB.Indexing;
using SyncLib.DB.Models;
using SyncLib.DB.Models.Info;
using SyncLib.DB.Repository;
using DB.UnifOfWork;
using SyncLib.Client.Node;
using Client.Workspace.Enums;
using ErrorHandling;
using Threading;
using LogCode = ErrorHandling.LogCode;
using UserIgnoreType = Ignores.UserIgnoreType;
using DriveState = Client.Vault.DriveState;

namespace BelnoZo.Presentation
{
	/// <summary>
	/// Holds no per-workspace state of its own; everything is looked up per call through the
	/// factories and the ReplicaManager and VaultManager registries keyed by workspace name.
	/// </summary>
	public class WorkspaceTask : IWorkspaceTask
	{
		public delegate void CloseDidFinishEventHandler(BelnoZo.Business.Workspace workspace);
		/// <summary>
		/// Raised once an asynchronous close has finished, or straight away by CloseAsync when the
		/// workspace is already unmounted or failed.
		/// </summary>
		public event CloseDidFinishEventHandler CloseDidFinish;

		private readonly ILog log = LogManager.GetClassLogger("WorkspaceTask");
		/// <summary>
		/// Created by the first getInstance call and returned by every later call.
		/// </summary>
		private static IWorkspaceTask _objTask;

		public static IWorkspaceTask getInstance()
		{
			if (_objTask ==  null)
			{
				_objTask = new WorkspaceTask();
			}
			return _objTask;
		}
		
		/// <summary>
		/// These properties look up the factory singletons on every access rather than caching them
		/// in a field.
		/// </summary>
		IAccountFactory AccountFactory { get { return BelnoZo.Business.AccountFactory.getInstance(); } }
		ILocalReplicaFactory LocalReplicaFactory { get { return BelnoZo.Business.LocalReplicaFactory.getInstance(); } }
		IAclFactory AclFactory { get { return BelnoZo.Business.AclFactory.getInstance(); } }

		/// <summary>
		/// Imports an existing folder as the workspace's data. Returns false only when the user
		/// declines the non-empty-folder warning. A true result does not mean the workspace is
		/// open, because one branch only shows a password form.
		/// </summary>
		public bool activateDirectory(Workspace pWorkspace, string pPath)
		{
			if (!CheckIfImportCanContinue(pPath))
			{
				return false;
			}
			// Born entries of logged-on accounts already carry a WorkspaceKey, so the first one's
			// key is passed to ActivateAcls and no new replica is set up here.
			var accountsWithAcls = AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState.Born, pWorkspace);
			if (accountsWithAcls.Count > 0)
			{
				AclTask.getInstance().ActivateAcls(pWorkspace, accountsWithAcls[0].WorkspaceKey);
			}
			else
			{
				var AccountsWithReadyAcl = AclFactory.getAclsForLoggedOffAccountsByStatusAndWorkspace(AclState.Born, pWorkspace);
				if (AccountsWithReadyAcl.Count > 0)
				{
					Workspace wspc = Business.WorkspaceFactory.getInstance().getByAcl(AccountsWithReadyAcl[0]);
					// The form is given the chosen path along with the account and the workspace
					// found for that entry.
					GUIManager.show(new RequestPasswordFormInfo(this.AccountFactory.GetObject(AccountsWithReadyAcl[0].AccountID), wspc, pPath));
				}
				else
				{
					setupDirectory(pWorkspace, pPath);
					// pImport true makes Open skip the archive database upgrade step.
					Open(pWorkspace, true);
				}
			}
			return true;
		}

		/// <summary>
		/// Because of the short-circuiting &amp;&amp;, the popup appears only for an existing
		/// folder with at least one entry. A missing or empty folder continues without asking.
		/// </summary>
		private bool CheckIfImportCanContinue(string location)
		{
			if (Directory.Exists(location) && Directory.EnumerateFileSystemEntries(location).Any()
				&& !Factory.PopUpProvider.Get().ShowAcceptCancelPopUp(LocalizedStrings.Dashboard_mniContextImportAsSyncedFolder, LocalizedStrings.Import_As_Synchronized_Folder_Warning, BelnoZo.Presentation.Interfaces.PopUpIcon.Warning))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds UserProfile/AppName/vaultName/vaultLabel, for example vault "Team" with label
		/// "Docs" gives &lt;profile&gt;/&lt;AppName&gt;/Team/Docs. CreateDirectory also creates any
		/// missing parent folders.
		/// </summary>
		public string CreateActiveDirectoryDefaultLocation(string vaultLabel, string vaultName)
		{
			var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), BelnoZo.Branding.BrandSettings.AppName, vaultName, vaultLabel);
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			return path;
		}

		/// <summary>
		/// Like setup, but all three replica paths point at the imported folder, so the data stays
		/// where the user keeps it. The finally block returns the status to Initialized whether or
		/// not setup succeeded.
		/// </summary>
		private void setupDirectory(Workspace pWorkspace, string pPath)
		{
			pWorkspace.Status = DriveState.MountingOrCreating;
			try
			{
				LocalReplica iLocalReplica = this.LocalReplicaFactory.getByWorkspace(pWorkspace);
				iLocalReplica.Type = VirtualDriveImportOptions.ActiveDirectory;
				iLocalReplica.PreferredPath = pPath;
				iLocalReplica.CurrentPath = pPath;
				iLocalReplica.DataLocation = pPath;

				Synchronizer iSynchronizer = SynchronizerFactory.getInstance().Create();
				string text = string.Format("{0}{1}{2}", new object[]
				{
					BelnoZo.Business.Settings.ArchivesDir,
					Path.DirectorySeparatorChar,
					pWorkspace.Name
				});
				// Directory.Delete without the recursive flag only removes an empty folder. An
				// empty leftover is deleted and its name reused. A non-empty one makes the name
				// grow, for example "ws" then "ws-2" then "ws-2-2", until a free name is found.
				while (Directory.Exists(text))
				{
					try
					{
						Directory.Delete(text);
						break;
					}
					catch (Exception)
					{
					}
					text += "-2";
				}
				iSynchronizer.WorkspaceArchiveDir = text;
				// Forms "//<LocationID>/<workspace name>" and turns any backslashes into forward
				// slashes.
				iSynchronizer.LocalRootAlias = string.Format("//{0}/{1}", Settings.LocationID.ToString(), pWorkspace.Name).Replace("\\", "/");
				pWorkspace.SynchronizerID = iSynchronizer.ID;
				pWorkspace.FullSyncStatus = FullSyncState.Normal;
				this.LocalReplicaFactory.Update(iLocalReplica);
				SynchronizerFactory.getInstance().Update(iSynchronizer);
				BelnoZo.Business.WorkspaceFactory.getInstance().Update(pWorkspace);
				// The same new key is given to ActivateAcls and to the replica. Create runs last,
				// after all records have been updated.
				string key = KeyGenerator.getKey();
				AclTask.getInstance().ActivateAcls(pWorkspace, key);
				iLocalReplica.Key = key;
				iLocalReplica.Create();
			}
			catch (Exception)
			{
				// Rethrows with the original stack; the finally block still resets the status.
				throw;
			}
			finally
			{
				pWorkspace.Status = DriveState.Initialized;
			}
		}

		/// <summary>
		/// Any failure to get a drive proposal leaves an empty drive letter. setup treats an empty
		/// value as a request to choose a mount point itself.
		/// </summary>
		public void activate(Workspace pWorkspace)
		{
			string pDriveLetter = string.Empty;
			try
			{
				pDriveLetter = DriveMappingHandler.getSingleProposal(pWorkspace).Drive;
			}
			catch (Exception) {; }
			activate(pWorkspace, pDriveLetter);
		}

		/// <summary>
		/// Chooses among reusing a Born entry's key, reusing a Ready entry's key, asking a
		/// logged-off account for its password, or a full setup. It always finishes by upgrading
		/// log files and restarting the overlay.
		/// </summary>
		public void activate(Workspace pWorkspace, string pDriveLetter)
		{
			List<Acl> acls = AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState.Born, pWorkspace);
			if (acls.Count > 0)
			{
				AclTask.getInstance().ActivateAcls(pWorkspace, acls[0].WorkspaceKey);
			}
			else
			{
				// Read before the archive database is cleared, so the later branch choice does not
				// depend on the cleanup below.
				List<Acl> AccountsWithReadyAcl = AclFactory.getAclsForLoggedOnAccountsByStatusAndWorkspace(AclState.Ready, pWorkspace);
				try
				{
					// A leftover archive database for this workspace name has its Events and Nodes
					// tables truncated. If either table still reports rows afterwards, activation
					// is aborted.
					if (File.Exists(string.Format("{0}{1}{2}.db", Settings.ArchivesDir, Path.DirectorySeparatorChar, pWorkspace.Name)))
					{
						using (SyncLib.Client.DB.ClientUnitOfWork unitOfWork = new SyncLib.Client.DB.ClientUnitOfWork(new SqliteInfo(string.Format("{0}{1}{2}.db", Settings.ArchivesDir, Path.DirectorySeparatorChar, pWorkspace.Name))))
						{
							unitOfWork.Events.Truncate();
							unitOfWork.Nodes.Truncate();
							unitOfWork.Complete();
							if (unitOfWork.Events.Count() != 0)
							{
								throw new Exceptions.ActivateWorkpaceException("Could not empty existing archive db : " + pWorkspace.Name + ".db", (int)ErrorHandling.LogCode.ND_ACTIVATE_WORKSPACE_TASK_DB_EMPTY);
							}
							if (unitOfWork.Nodes.Count() != 0)
							{
								throw new Exceptions.ActivateWorkpaceException("Could not empty existing archive db : " + pWorkspace.Name + ".db", (int)ErrorHandling.LogCode.ND_ACTIVATE_WORKSPACE_TASK_DB_EMPTY);
							}
						}
					}
				}
				catch (Microsoft.Data.Sqlite.SqliteException ex)
				{
					System.IO.File.Delete(string.Format("{0}{1}{2}.db", Settings.ArchivesDir, Path.DirectorySeparatorChar, pWorkspace.Name));
					log.Error("Could not empty existing archive db: " + pWorkspace.Name + ".db deleted db from disc", ex);
					throw new Exceptions.ActivateWorkpaceException("Could not empty existing archive db : " + pWorkspace.Name + ".db", ex, (int)ErrorHandling.LogCode.ND_ACTIVATE_WORKSPACE_TASK_DB_EMPTY);
				}
				catch (Exception ex)
				{
					log.Error("Could not empty existing archive db : " + pWorkspace.Name + ".db", ex);
					throw new Exceptions.ActivateWorkpaceException("Could not empty existing archive db : " + pWorkspace.Name + ".db", ex, (int)ErrorHandling.LogCode.ND_ACTIVATE_WORKSPACE_TASK_DB_EMPTY);
				}


				// Ready entries mean the replica record exists. Only the preferred path is
				// refreshed, and only when it differs, before the stored key is reused.
				if (AccountsWithReadyAcl.Count > 0)
				{
					LocalReplica lr = this.LocalReplicaFactory.getByWorkspace(pWorkspace);
					if (lr.PreferredPath != pDriveLetter)
					{
						lr.PreferredPath = pDriveLetter;
						this.LocalReplicaFactory.Update(lr);
					}
					AclTask.getInstance().ActivateAcls(pWorkspace, AccountsWithReadyAcl[0].WorkspaceKey);
					// The archive file is deleted on this path; a failure to delete it is ignored
					// and Open still runs.
					try
					{
						if (File.Exists(string.Format("{0}{1}{2}.db", Settings.ArchivesDir, Path.DirectorySeparatorChar, pWorkspace.Name)))
						{
							File.Delete(string.Format("{0}{1}{2}.db", Settings.ArchivesDir, Path.DirectorySeparatorChar, pWorkspace.Name));
						}
					}
					catch (Exception) {; }
					Open(pWorkspace, true);
				}
				else
				{
					// Born entries are added before Ready ones, so index 0 prefers a Born entry
					// when both exist.
					List<Acl> AccountsWithReadyAclOffline = AclFactory.getAclsForLoggedOffAccountsByStatusAndWorkspace(AclState.Born, pWorkspace);
					AccountsWithReadyAclOffline.AddRange(AclFactory.getAclsForLoggedOffAccountsByStatusAndWorkspace(AclState.Ready, pWorkspace));
					if (AccountsWithReadyAclOffline.Count > 0)
					{
						Workspace wspce = Business.WorkspaceFactory.getInstance().getByAcl(AccountsWithReadyAclOffline[0]);
						GUIManager.show(new RequestPasswordFormInfo(this.AccountFactory.GetObject(AccountsWithReadyAclOffline[0].AccountID), wspce, pDriveLetter));
					}
					else
					{
						setup(pWorkspace, pDriveLetter);
						Open(pWorkspace, true);
					}
				}
			}
			// Reached on every branch, including the one that only shows the password form.
			BelnoZo.Upgrade.UpgradeWorkspace.UpgradeLogFiles(pWorkspace);
			log.Debug("Calling restart overlay");
			ShellExtensionsControl.RestartOverlay();
		}

		/// <summary>
		/// Opening is split in two. This part runs synchronously up to starting the replica's Open
		/// task, and continueOpen finishes either on the task's result or at once on an earlier
		/// exception. When no logged-on account has permissions, it reports and returns without
		/// calling continueOpen, so the status is left as it was.
		/// </summary>
		public void Open(Workspace pWs, bool pImport = false)
		{
			LocalReplica objLR;
			IWorkspaceFactory workspaceFactory = BelnoZo.Business.WorkspaceFactory.getInstance();
			Account account;
			Acl acl;

			try
			{
				if (!pImport)
				{
					Upgrade.UpgradeWorkspace.Upgrade(pWs, string.Format("{0}{1}{2}.db", Settings.ArchivesDir, Path.DirectorySeparatorChar, pWs.Name));
				}

				account = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(pWs);
				if (account == null)
				{
					Singleton<ErrorReportManager>.Instance.Report(LogCode.ND_WORKSPACE_TASK_NO_LOGGEDON_USERS, "Error in getLoggedOnWithHighestPermissionsForWorkspace: There is no account logged on with permissions for " + pWs.Label + ". This should never happen!! If it does, there is something wrong with the database!!");
					return;
				}

				acl = AclFactory.getByAccountAndWorkspace(account, pWs);
				// The status stays MountingOrCreating until continueOpen sets MountedOrOpened or
				// Failed.
				pWs.Status = DriveState.MountingOrCreating;
				objLR = LocalReplicaFactory.getByWorkspace(pWs);
				try
				{
					objLR.Key = acl.WorkspaceKey;
				}
				catch (Exception ex)
				{
					throw new Exception("Failed to set Key for Localreplica @ workspacetask.open(); vDrive null?", ex);
				}
				try
				{
					switch (account.AuthMethod)
					{
						case Accounts.AuthMethod.Basic:
							// With basic authentication, a WebDav-type replica is given the
							// account token as the password and any other type the stored
							// password. The token-based methods below always use the token, and
							// any other method leaves Credentials unset.
							objLR.Credentials = new System.Net.NetworkCredential(account.ServerUserName, (objLR.Type == VirtualDriveImportOptions.WebDav) ? account.Token : account.Password);
							break;

						case Accounts.AuthMethod.DornevioV1:
						case Accounts.AuthMethod.Dornevio:
							objLR.Credentials = new System.Net.NetworkCredential(account.ServerUserName, account.Token);
							break;

						default:

							break;
					}
				}
				catch (Exception ex)
				{
					throw new Exception("Failed to set Credentials for Localreplica @ workspacetask.open", ex);
				}
				pWs.SyncErrorCount = 0;

				if (objLR.prepareOpen())
				{
					// Open returns as soon as the task has started. A true result continues the
					// open, while a false result or a thrown exception goes to the failure branch
					// of continueOpen.
					System.Threading.Tasks.Task.Run<bool>(() => objLR.Open()).ContinueWith((task) =>
					{
						// If Open threw, its exception is routed to the failure branch below.
						if (task.IsFaulted) continueOpen(false, task.Exception, pWs);
						else continueOpen(task.Result, null, pWs);
					});
				}
				else
					throw new Exception("Failed to execute LocalReplica.prepareOpen()");
			}
			catch (Exception ex2)
			{
				// Any failure before the task starts, including the prepareOpen failure above,
				// takes the failure path synchronously.
				continueOpen(false, ex2, pWs);
			}
		}

		/// <summary>
		/// The success branch runs only with no exception and a true result. The non-short-circuit
		/// &amp; gives the same answer as &amp;&amp; for these bools. Any exception inside the
		/// success branch is kept and falls through to the failure handling below.
		/// </summary>
		private void continueOpen(bool pResult, Exception pEx, Workspace pWs)
		{

			if (pEx == null & pResult)
			{
				try
				{
					LocalReplica objLR = this.LocalReplicaFactory.getByWorkspace(pWs);
					objLR.continueOpen();

					// AfterVdriveClose removes this subscription again when the workspace is
					// closed.
					BelnoZo.Business.WorkspaceFactory.getInstance().WorkspaceLabelChanged += this.WorkspaceTask_WorkspaceLabelChanged;

					this.CreateShortCut(pWs.Label, objLR.CurrentPath);
					pWs.SyncStatus = Sync.SyncState.InSync;
					pWs.Status = DriveState.MountedOrOpened;
					// Replicas with a direct server link skip replica and vault setup, disk
					// monitoring and connecting. They only get the shortcut, the status change and
					// the final UpdateSingle.
					if (!objLR.DirectServerLink)
					{
						this.InitializeReplicaAndVault(pWs, objLR);
						IClientLocalReplica iClientLocalReplica = ReplicaManager.Get(pWs.Name);
						IDashboardVault vault = VaultManager.GetVault(pWs.Name);
						if (iClientLocalReplica != null)
						{
							try
							{
								iClientLocalReplica.PermissionUpdater.ApplyAccesFilters();
							}
							catch (Exception ex)
							{
								Singleton<ErrorReportManager>.Instance.Report(LogCode.ND_WS_TASK_APPLY_ACCESS_FILTERS, string.Format("Failed to apply accessfilter Workspace: {0}", pWs.Name), ex);
								Console.WriteLine(string.Format("Failed to apply accessfilter Workspace: {0}", pWs.Name) + ex.Message);
							}
							try
							{
								// An index left InProgress is set back to Ready; otherwise an
								// imported-folder replica checks for changes made while closed. If
								// either step throws, the status is forced to Ready and a second
								// failure is ignored.
								if (vault.Indexer.GetIndexStatus() == IndexStatus.InProgress)
								{
									vault.Indexer.SetIndexStatus(IndexStatus.Ready);
								}
								else if (objLR.Type == VirtualDriveImportOptions.ActiveDirectory)
								{
									vault.CheckOfflineChanges();
								}
							}
							catch (Exception)
							{
								try
								{
									vault.Indexer.SetIndexStatus(IndexStatus.Ready);
								}
								catch (Exception) { }
							}

							// Lets the vault ask for a sync of this workspace whenever it raises
							// StartSync.
							vault.StartSync += (o, e) => { Syncer.sync(pWs); };
						}
						try
						{
							resetTempIgnores(pWs);
						}
						catch (Exception ex)
						{
							log.Error("Failed resetting temp ignores", ex);
						}

						// Disk-space monitoring starts only when a data location is set and a
						// watcher is registered under the workspace name.
						if (!string.IsNullOrEmpty(objLR.DataLocation))
						{
							IFileSystemWatcherWrapper watcher = BelnoZo.Business.ReplicaWatcher.ReplicaWatcherFactory.getByWorkspace(pWs.Name);
							if (watcher != null) Singleton<LocalDiskSpaceMonitorManager>.Instance.StartMonitoring(pWs.Name, objLR.DataLocation, watcher.GetFilesystemWatcher());
						}

						// A failed Connect is turned into a Stopped disconnect plus an error
						// report, so the open itself still succeeds.
						if (pWs.AutoConnect)
						{
							try
							{
								this.Connect(pWs);
							}
							catch (Exception ex)
							{
								this.Disconnect(pWs, Sync.SyncState.Stopped);
								Singleton<ErrorReportManager>.Instance.Report(LogCode.ND_INIT, "Failed to Connect workspace " + pWs.Label + " [" + pWs.Name + "] after Open.", ex);
							}
						}
						else
						{
							pWs.SyncStatus = Sync.SyncState.Stopped;
						}
						// Disconnect keeps the sync timer running while AutoReConnect is true, so
						// this decides whether a later disconnect stops the timer.
						pWs.AutoReConnect = pWs.AutoConnect;
						// An already loaded replica syncs at once if connected. Otherwise,
						// permission or event components whose load state is neither Ready nor
						// Loading are reloaded, and the sync waits for the Loaded event.
						if (iClientLocalReplica.IsLoaded)
						{
							if (pWs.ConnectStatus == WorkspaceConnectState.Connected)
							{
								Syncer.sync(pWs);
							}
						}
						else
						{
							if (iClientLocalReplica.LoadingState.Any(s => typeof(AccessControl.Client.Path.IPathPermissionUpdater).IsAssignableFrom(s.Type) && s.State != DaldeNor.LoadState.Ready && s.State != DaldeNor.LoadState.Loading))
							{
								iClientLocalReplica.ReloadPermissions();
							}
							if (iClientLocalReplica.LoadingState.Any(s => typeof(SyncLib.Client.Replica.IClientReplicaEvents).IsAssignableFrom(s.Type) && s.State != DaldeNor.LoadState.Ready && s.State != DaldeNor.LoadState.Loading))
							{
								iClientLocalReplica.ReloadEvents();
							}

							// A load error disconnects with Conflict and reports it. A clean load
							// syncs only if the workspace is still connected by then.
							iClientLocalReplica.Loaded += (o, e) =>
							{
								if (e.Exception != null)
								{
									this.Disconnect(pWs, Sync.SyncState.Conflict);
									Singleton<ErrorReportManager>.Instance.Report(LogCode.ND_INIT, "LocalReplica could not be loaded for workspace " + pWs.Label + " [" + pWs.Name + "]. Check Permissions or events", e.Exception);
								}
								else
								{
									if (pWs.ConnectStatus == WorkspaceConnectState.Connected)
									{
										Syncer.sync(pWs);
									}
								}
							};
						}
					}
					this.LocalReplicaFactory.UpdateSingle(objLR);
					return;
				}
				catch (Exception ex)
				{
					pEx = ex;
				}
			}

			// The failure path marks the workspace Failed, reports the exception and disconnects
			// with InSync. It then tells the user through a notification carrying the workspace
			// label.
			pWs.Status = DriveState.Failed;
			Singleton<ErrorReportManager>.Instance.Report(LogCode.ND_MOUNT_DRIVE, string.Format("Failed to open workspace {0}.", pWs.Label), pEx);
			Disconnect(pWs, Sync.SyncState.InSync);
			BelnoZo.Presentation.GUIManager.notify<MountFailedNotification>(new string[] { pWs.Label });
		}

		/// <summary>
		/// Creates and activates four dedicated text logs under &lt;LogDir&gt;/&lt;name&gt;/, for
		/// example synclog.ws1 in &lt;LogDir&gt;/ws1/ for workspace "ws1". Returns them grouped
		/// with the application log.
		/// </summary>
		private static LogGroup GetReplicaLoggers(Business.Workspace pWorkspace)
		{
			char directorySeparatorChar = Path.DirectorySeparatorChar;

			LogManager.NamedFactory.CreateDedicatedNamedTextLog(Logging.Targets.LogTargets.SyncLog(pWorkspace.Name),
				Settings.LogDir + string.Format("{0}{1}{2}", directorySeparatorChar, pWorkspace.Name, directorySeparatorChar), "synclog." +
				pWorkspace.Name)
				.Activate();
			LogManager.NamedFactory.CreateDedicatedNamedTextLog(Logging.Targets.LogTargets.IndexLog(pWorkspace.Name),
				Settings.LogDir + string.Format("{0}{1}{2}", directorySeparatorChar, pWorkspace.Name, directorySeparatorChar), "indexlog." +
				pWorkspace.Name)
				.Activate();
			LogManager.NamedFactory.CreateDedicatedNamedTextLog(Logging.Targets.LogTargets.FilesystemLog(pWorkspace.Name),
				Settings.LogDir + string.Format("{0}{1}{2}", directorySeparatorChar, pWorkspace.Name, directorySeparatorChar), "filesystemlog." +
				pWorkspace.Name)
				.Activate();
			LogManager.NamedFactory.CreateDedicatedNamedTextLog(Logging.Targets.LogTargets.ProblemLog(pWorkspace.Name),
				Settings.LogDir + string.Format("{0}{1}{2}", directorySeparatorChar, pWorkspace.Name, directorySeparatorChar), "problemlog." +
				pWorkspace.Name)
				.Activate();

			return LogManager.GetNamedLoggers(new[] {
				Logging.Targets.LogTargets.SyncLog(pWorkspace.Name),
				Logging.Targets.LogTargets.IndexLog(pWorkspace.Name),
				Logging.Targets.LogTargets.ProblemLog(pWorkspace.Name),
				Logging.Targets.LogTargets.FilesystemLog(pWorkspace.Name),
				Logging.Targets.LogTargets.ApplicationLog
			});

		}
		/// <summary>
		/// Registers the replica under the workspace name with the key of the highest-permission
		/// logged-on account. The vault is built and added only when both the replica and its
		/// indexer can be fetched back from ReplicaManager.
		/// </summary>
		private void InitializeReplicaAndVault(Business.Workspace pWorkspace, Business.LocalReplica pLocalReplica)
		{
			LogGroup logGroup = GetReplicaLoggers(pWorkspace);

			var desc = new Vault.VaultDescriptor { Label = pWorkspace.Label, Name = pWorkspace.Name, Logs = logGroup };

			var ignores = new ClientIgnores(desc.Name, new SystemIgnores());
			var account = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(pWorkspace);
			var factory = new Presentation.Factory.DashboardFilesystemWatcherFactory();
			ReplicaManager.Add(pWorkspace, pLocalReplica, factory, AclFactory.getByAccountAndWorkspace(account, pWorkspace).WorkspaceKey, ignores, logGroup);

			IClientLocalReplica replica = ReplicaManager.Get(desc.Name);
			SyncLib.Indexing.IIndexer indexer = ReplicaManager.GetIndexer(desc.Name);
			if (replica != null && indexer != null)
			{
				IClientAccounts accounts = new Business.Accounts.DashboardAccounts(desc.Name);
				VaultManager.Add(
					new DashboardVault(desc, replica, accounts, pLocalReplica.CurrentPath, Settings.LocationID.ToString(), Settings.ClientVersion.ToString(), pWorkspace.StorageApiUrl, ignores, indexer)
					);
			}
		}

		/// <summary>
		/// Only the shortcut under the old label is removed here; no shortcut is created for the
		/// new label.
		/// </summary>
		private void WorkspaceTask_WorkspaceLabelChanged(string pOldLabel, string pNewLabel, string vaultName)
		{
			RemoveShortcuts(pOldLabel);
		}

		/// <summary>
		/// Writes "Shortcut To &lt;label&gt;.lnk" into the user's Documents folder, with invalid
		/// path characters stripped from the whole path. An existing shortcut is left as it is, and
		/// a failed creation deletes any partial file and is only logged.
		/// </summary>
		private void CreateShortCut(string sLabel, string sCurrentPath)
		{
			if (!Settings.ShortcutsEnabled) return;

			string sShortCutIcon, sShortCut, sDesktopPath;
			sShortCutIcon = Settings.ProgFilesDir + System.IO.Path.DirectorySeparatorChar + "ND_drive.ico";
			sDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			sShortCut = string.Format("{0}{1}Shortcut To {2}.lnk", sDesktopPath, Path.DirectorySeparatorChar, sLabel);

			foreach (char c in System.IO.Path.GetInvalidPathChars())
			{
				sShortCut = sShortCut.Replace(new string(new char[] { c }), String.Empty);
			}

			if (!File.Exists(sShortCut))
			{
				try
				{
					ShellShortCut.CreateShortCut(sShortCut, sCurrentPath, sShortCutIcon);
				}
				catch (Exception ex)
				{
					try
					{
						if (!String.IsNullOrEmpty(sShortCut) && File.Exists(sShortCut))
							File.Delete(sShortCut);
					}
					catch (Exception ex2)
					{
						log.Debug(string.Format("Unable to remove shortcut {0}!", sShortCut));
						log.Debug(ex2.Message);
					}

					log.Error(string.Format("Failed to create shortcut {0}! (check permissions or possibly corrupted files)", sShortCut));
					log.Debug(ex.Message);
				}
			}
		}

		/// <summary>
		/// Checks run in order: already connected just schedules a sync, Connecting is ignored, and
		/// a workspace not yet mounted is reported. A direct-server-link replica becomes Online,
		/// and a disk-full workspace returns after a space check. Only then is the workspace marked
		/// connected, the persistent connection and sync timer set up, the drive registered as
		/// cloud storage and a sync scheduled.
		/// </summary>
		public void Connect(Workspace pWs)
		{
			if (pWs.ConnectStatus == WorkspaceConnectState.Connected)
			{
				log.Info(string.Format("Workspace {0} is already connected ==> Schedule Sync", pWs.Label));
				Syncer.sync(pWs);
				return;
			}
			else if (pWs.ConnectStatus == WorkspaceConnectState.Connecting) { return; }
			else if (pWs.Status != DriveState.MountedOrOpened)
			{
				Singleton<ErrorReportManager>.Instance.Report(LogCode.ND_UNISON_RUNNING_BEFORE_INITIALIZED, string.Format("Tried to connect workspace {0} before it was initialized.", pWs.Label));
				log.Info("Ignoring connect");
				return;
			}
			BelnoZo.Business.LocalReplica objLR = this.LocalReplicaFactory.getByWorkspace(pWs);
			if (objLR != null && objLR.DirectServerLink)
			{
				log.Info("Workspace " + pWs.Label + " is using Direct Server Access (WebDAV): InSync!");
				pWs.SyncStatus = Sync.SyncState.Online;
				return;
			}
			// A DiskFull status set earlier also blocks connecting even when the threshold check
			// now passes; Check runs before returning.
			if (Singleton<LocalDiskSpaceMonitorManager>.Instance.IsThresholdReached(pWs.Name)) pWs.SyncStatus = Sync.SyncState.DiskFull;

			if (pWs.SyncStatus == Sync.SyncState.DiskFull)
			{
				Singleton<LocalDiskSpaceMonitorManager>.Instance.Check();
				return;
			}
			pWs.ConnectStatus = WorkspaceConnectState.Connecting;

			// Clamps the error count to one below the limit, for example with a maximum of 5 a
			// count of 7 becomes 4.
			if (pWs.SyncErrorCount >= BelnoZo.Business.Settings.MaxSyncErrorCount) pWs.SyncErrorCount = BelnoZo.Business.Settings.MaxSyncErrorCount - 1;
			if (pWs.ConnectStatus != WorkspaceConnectState.Connecting) return;

			pWs.ConnectStatus = WorkspaceConnectState.Connected;
			pWs.SyncStatus = Sync.SyncState.InSync;
			PersistentConnectionManager.getInstance().AddConnection(pWs);
			startSyncTimer(pWs);
			RegisterDriveAsCloudStorage(pWs);
			log.Info(string.Format("Connected Workspace {0} ==> Schedule Sync", pWs.Label));
			Syncer.sync(pWs);
		}

		/// <summary>
		/// Direct-server-link replicas are never disconnected here. A workspace already Stopped
		/// keeps that status whatever pSyncState is. The connect state and timer are only touched
		/// when it was not already Disconnected.
		/// </summary>
		public void Disconnect(Workspace pWS, Sync.SyncState pSyncState)
		{

			LocalReplica objLR = this.LocalReplicaFactory.getByWorkspace(pWS);
			if (objLR != null && objLR.DirectServerLink) return;

			if (pWS.SyncStatus != pSyncState && pWS.SyncStatus != Sync.SyncState.Stopped)
			{
				pWS.SyncStatus = pSyncState;
			}
			if (pWS.ConnectStatus == WorkspaceConnectState.Disconnected) return;
			pWS.ConnectStatus = WorkspaceConnectState.Disconnected;
			
			// With AutoReConnect set the timer keeps running; its handler does nothing while the
			// workspace is not connected.
			if (!pWS.AutoReConnect) 
				stopSyncTimer(pWS);

			// Cancels any sync in progress for the workspace as the last step.
			Syncer.cancel(pWS);
		}

		/// <summary>
		/// Detaches this class's handler before SyncTimerManager stops the timer.
		/// </summary>
		public void stopSyncTimer(Workspace pWS)
		{
			System.Timers.Timer t = SyncTimerManager.GetTimerByWorkspace(pWS);
			if (t != null)
			{
				t.Elapsed -= new System.Timers.ElapsedEventHandler(SyncTimer_Elapsed);
			}
			SyncTimerManager.StopTimer(pWS);
		}

		/// <summary>
		/// Removing the handler before adding it leaves one subscription even if CreateSyncTimer
		/// hands back a timer that already has it.
		/// </summary>
		public void startSyncTimer(Workspace pWs)
		{
			LocalReplica objLR = this.LocalReplicaFactory.getByWorkspace(pWs);
			if (objLR != null && !objLR.DirectServerLink && pWs.ConnectStatus == WorkspaceConnectState.Connected)
			{
				System.Timers.Timer tSync = SyncTimerManager.CreateSyncTimer(pWs);
				tSync.Elapsed -= new System.Timers.ElapsedEventHandler(SyncTimer_Elapsed);
				tSync.Elapsed += new System.Timers.ElapsedEventHandler(SyncTimer_Elapsed);
			}
		}

		public void Close(Workspace pWorkspace)
		{
			Close(pWorkspace, false);
		}

		/// <summary>
		/// Unmounted and Failed workspaces are not closed again; a Failed one is only reset to
		/// Unmounted. Otherwise teardown runs first, then the replica closes and the shortcut is
		/// removed.
		/// </summary>
		public void Close(Workspace pWorkspace, bool pInterrupArchiving = false)
		{
			if (!(pWorkspace.Status == DriveState.Unmounted || pWorkspace.Status == DriveState.Failed))
			{
				PrepareVdriveClose(pWorkspace, pInterrupArchiving);
				LocalReplicaFactory.getByWorkspace(pWorkspace).Close();
				AfterVdriveClose(pWorkspace);
				log.Debug("Calling restart overlay");
				ShellExtensionsControl.RestartOverlay();
			}
			if (pWorkspace.Status == DriveState.Failed) pWorkspace.Status = DriveState.Unmounted;
		}

		/// <summary>
		/// The replica raises CloseDidFinish when its close completes, and objLR_CloseDidFinish
		/// then finishes the teardown and raises this class's event.
		/// </summary>
		public void CloseAsync(Workspace pWorkspace)
		{
			if (!(pWorkspace.Status == DriveState.Unmounted || pWorkspace.Status == DriveState.Failed))
			{
				PrepareVdriveClose(pWorkspace);
				LocalReplica objLR = LocalReplicaFactory.getByWorkspace(pWorkspace);
				objLR.CloseDidFinish += new LocalReplica.CloseDidFinishEventHandler(this.objLR_CloseDidFinish);
				objLR.CloseAsync();
			}
			else
			{
				CloseDidFinish?.Invoke(pWorkspace);
			}
		}

		/// <summary>
		/// Deletes "&lt;Documents&gt;\Shortcut To &lt;label&gt;.lnk" after stripping invalid path
		/// characters; failures are logged, not thrown.
		/// </summary>
		public void RemoveShortcuts(string pWorkspaceLabel)
		{
			string sDesktopPath, sShortCut;
			sDesktopPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			sShortCut = string.Format("{0}\\Shortcut To {1}.lnk", sDesktopPath, pWorkspaceLabel);
			foreach (char c in System.IO.Path.GetInvalidPathChars())
			{
				sShortCut = sShortCut.Replace(c.ToString(), string.Empty);
			}

			try
			{
				if (!String.IsNullOrEmpty(sShortCut) && File.Exists(sShortCut))
					File.Delete(sShortCut);
			}
			catch (Exception ex)
			{
				log.Error(string.Format("Unable to remove shortcut {0}! (check permissions)", sShortCut));
				log.Error(ex.Message);
				log.Info(ex.StackTrace);
			}
		}

		/// <summary>
		/// Cleans up everything local for the workspace before deleting its record.
		/// </summary>
		public void remove(Workspace pWorkspace)
		{
			removeWorkspace(pWorkspace);
			BelnoZo.Business.WorkspaceFactory.getInstance().Delete(pWorkspace);
		}

		/// <summary>
		/// Access filters and user ignores are removed on a best-effort basis. The replica is then
		/// destroyed, and the synchronizer's archives, databases and sync logs are cleaned up
		/// before the synchronizer and vault are deleted.
		/// </summary>
		public void removeWorkspace(Workspace pWorkspace)
		{
			try
			{
				ReplicaManager.Get(pWorkspace.Name)?.PermissionUpdater.RemoveAccesFilters();
			}
			catch (Exception) { };
			try
			{
				VaultManager.GetVault(pWorkspace.Name).Ignores.RemoveAllUserIgnores();
			}
			catch (Exception) { };

			LocalReplica objLR = LocalReplicaFactory.getByWorkspace(pWorkspace);
			if (objLR != null)
			{
				// DataLocation is cleared only after Destroy has run, and the emptied values are
				// then persisted.
				objLR.PreferredPath = string.Empty;
				objLR.Version = string.Empty;
				objLR.Destroy();
				objLR.DataLocation = string.Empty;
				LocalReplicaFactory.Update(objLR);
			}

			Synchronizer iSynchronizer = SynchronizerFactory.getInstance().GetObject(pWorkspace.SynchronizerID);
			if (iSynchronizer != null)
			{
				Account account = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(pWorkspace);
				// Falls back to any logged-on account; with none, the remote archive removal is
				// skipped while local cleanup continues.
				if (account == null) { account = AccountFactory.getLoggedOnAccounts().FirstOrDefault(); }
				CleanupLocalAndRemoteUnisonArchives(pWorkspace, account, iSynchronizer);

				if (!objLR.DirectServerLink)
				{
					ReplicaManager.DestroyLocalArchiveDbs(pWorkspace);
					ReplicaManager.DestroySynclogs(pWorkspace);
				}

				SynchronizerFactory.getInstance().Delete(iSynchronizer);
				VaultManager.RemoveVault(pWorkspace.Name, true);
			}

			// Deletes per-workspace log files matching the pattern in <UnisonLogDir>/<name>/. A
			// missing folder or a locked file is ignored.
			try
			{
				var logDir = IO.Path.PathHelper.EnsurePathEndsWithDirectorySeparatorIfNotEmpty(Settings.UnisonLogDir);
				foreach (string file in System.IO.Directory.GetFiles(string.Format("{0}{1}{2}", logDir, pWorkspace.Name, Path.DirectorySeparatorChar),
					"unison." + pWorkspace.Name + "*.log"))
				{
					try
					{
						File.Delete(file);
					}
					catch (Exception) { };
				}
			}
			catch (Exception) { }

			log.Debug("Calling restart overlay");
			ShellExtensionsControl.RestartOverlay();
		}

		/// <summary>
		/// Timer callbacks arrive off the main thread, so the call is re-dispatched through the
		/// main switcher and this method runs again there. After that, a sync is scheduled when
		/// there is no real-time connection, a full sync is required, or the replica has new
		/// events. Otherwise nothing happens.
		/// </summary>
		void SyncTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			var threadSW = new TypeSafeAsyncThreadSwitcher<object, System.Timers.ElapsedEventArgs>(ThreadSwitcherFactory.MainSwitcher);

			if (threadSW.SwitchRequired)
			{
				threadSW.runAsync(SyncTimer_Elapsed, sender, e);
				return;
			}
			
			Business.Workspace ws = SyncTimerManager.GetWorkspaceByTimer((System.Timers.Timer)sender);

			if (ws != null && ws.ConnectStatus == WorkspaceConnectState.Connected)
			{
				log.Info("Synctimer elapsed for " + ws.Label + ".");
				if (!PersistentConnectionManager.getInstance().IsConnectionReadyForWorkspace(ws))
				{
					log.Info("Real-time-sync connection not available: Schedule sync for " + ws.Label + ".");
					Syncer.sync(ws);
					return;
				}

				IClientLocalReplica replica = ReplicaManager.Get(ws.Name);

				// Without a registered replica there is nothing to inspect, so no sync is
				// scheduled.
				if (replica == null) return;

				var decider = new SyncDecider();
				// Item1 says whether a full sync is needed and Item2 gives the reason text that is
				// logged.
				var fullSyncCheck = decider.FullSyncRequired(ws.Name);
				if (fullSyncCheck.Item1)
				{
					log.Info("Local replica requires a full sync: Schedule sync for " + ws.Label + " because " + fullSyncCheck.Item2 + ".");
					Syncer.sync(ws);
					return;
				}
				if (replica.GetNewEvents().Count > 0)
				{
					log.Info("Local replica requires a path sync: Schedule sync for " + ws.Label + ".");
					Syncer.sync(ws);
					return;
				}
				log.Info("No Sync needed");
				return;
			}
			else
			{
				log.Debug("SyncTimer elapsed, but the workspace didn't exist... Closing client/Removed workspace??");
			}
		}

		/// <summary>
		/// Runs after the replica is closed, on both the synchronous and the asynchronous close
		/// path.
		/// </summary>
		private void AfterVdriveClose(Workspace pWorkspace)
		{
			RemoveShortcuts(pWorkspace.Label);
			BelnoZo.Business.WorkspaceFactory.getInstance().WorkspaceLabelChanged -= this.WorkspaceTask_WorkspaceLabelChanged;
		}

		/// <summary>
		/// AutoReConnect is cleared first so the Disconnect below also stops the sync timer. The
		/// workspace is then unhooked from filters, monitoring, registries and cloud storage, and
		/// marked Unmounted.
		/// </summary>
		void PrepareVdriveClose(Workspace pWorkspace, bool pInterruptArchiving = false)
		{
			pWorkspace.AutoReConnect = false;
			Disconnect(pWorkspace, Sync.SyncState.Stopped);
			try
			{
				ReplicaManager.Get(pWorkspace.Name).PermissionUpdater.RemoveAccesFilters();
			}
			catch (Exception ex) {
				log.Error("Error occured when removing accessfilter of workspace");
				log.Error(ex);
			}


			Singleton<LocalDiskSpaceMonitorManager>.Instance.StopMonitoring(pWorkspace.Name);
			ReplicaManager.Remove(pWorkspace.Name);
			VaultManager.RemoveVault(pWorkspace.Name, pInterruptArchiving);
			this.RemoveDriveAsCloudStorage(pWorkspace);
			pWorkspace.Status = DriveState.Unmounted;
		}

		/// <summary>
		/// Unsubscribes itself, so each CloseAsync subscription fires only once. The workspace is
		/// found again from the replica that sent the event.
		/// </summary>
		private void objLR_CloseDidFinish(LocalReplica sender, bool succes)
		{
			sender.CloseDidFinish -= new LocalReplica.CloseDidFinishEventHandler(objLR_CloseDidFinish);
			Workspace ws = BelnoZo.Business.WorkspaceFactory.getInstance().getByLocalReplica(sender);
			AfterVdriveClose(ws);
			CloseDidFinish?.Invoke(ws);
		}

		/// <summary>
		/// Active workspaces still marked as mid full sync are set back to Normal, so the full sync
		/// is treated as ready to continue.
		/// </summary>
		public void resetAllStatuses()
		{

			List<Workspace> WorkspacesToUpdate = BelnoZo.Business.WorkspaceFactory.getInstance().getActive().Where<Workspace>(ws=>ws.FullSyncStatus == FullSyncState.Syncing).ToList();
			foreach (Workspace workspace in WorkspacesToUpdate)
			{
				log.Info("Full sync was busy, will continue for " + workspace.Label);
				workspace.FullSyncStatus = FullSyncState.Normal;
			}
		}

		/// <summary>
		/// Removes all temporary ignores. For each removed pattern it creates an outgoing Remove
		/// event, so a failure on one pattern does not stop the others, and a single sync is
		/// scheduled afterwards. Nothing happens when there are no temporary ignores.
		/// </summary>
		public void resetTempIgnores(Workspace pWorkspace)
		{
			IDashboardVault dashboardVault = VaultManager.GetVault(pWorkspace.Name);
			List<IUserIgnore> tempIgnores = dashboardVault.Ignores.GetUserIgnores().Where((IUserIgnore i) => i.UserIgnoreType == UserIgnoreType.Temp).ToList();
			if (tempIgnores.Count > 0)
			{
				dashboardVault.Ignores.RemoveUserIgnores(tempIgnores);
				var local = ReplicaManager.Get(pWorkspace.Name);
				foreach (IUserIgnore tempIgnore in tempIgnores)
				{
					try
					{
						this.CreateEventForTempIgnore(tempIgnore, local);
					}
					catch (Exception ex)
					{
						log?.Error("Resetting TempIgnores: failed to create event for ignore pattern [" + tempIgnore.Pattern + "].", ex);
					}
				}
				Syncer.sync(pWorkspace);
			}
		}

		/// <summary>
		/// The node type comes from the archive when the path is known there; otherwise the event
		/// is created for a File.
		/// </summary>
		private Event CreateEventForTempIgnore(IUserIgnore pTempIgnore, IClientLocalReplica pLocalReplica)
		{
			var path = pLocalReplica.PathFactory.CreateFromRelativePath(pTempIgnore.Pattern);
			IO.INodeInfo iNodeInfo;
			var fileExists = pLocalReplica.Archive.TryGetNode(path, out iNodeInfo);

			IO.NodeType nodeType = IO.NodeType.File;//if node exists, path type should be overwritten byNodeInfoImpl.Type

			if (fileExists)
			{
				nodeType = iNodeInfo.Type;
			}

			IClientEventInfo iClientEventInfo = new ClientEventInfo(path, EventType.Remove, nodeType) { SyncDirection = SyncDirection.Outgoing, HighPriority = false };

			return pLocalReplica.ReplicaChanges.CreateEvent(pTempIgnore.Pattern, iClientEventInfo);
		}

		/// <summary>
		/// Like setupDirectory, but the replica is mounted as a drive or mount point, with its data
		/// kept in an image file under DataDir. An invalid mount point returns early without
		/// persisting anything, and the finally block still sets the status to Initialized.
		/// </summary>
		public void setup(Workspace pWs, string pPreferredMountPoint)
		{
			pWs.Status = DriveState.MountingOrCreating;
			try
			{
				LocalReplica objLR = LocalReplicaFactory.getByWorkspace(pWs);
				DriveTypeProposal proposal = DriveTypeHandler.getDriveTypeForLabel(pWs.Label);
				// A fixed drive type for the label always wins. Otherwise a WebDav type not
				// allowed by settings, or no type at all, is replaced by the auto-detected type.
				if (proposal.IsFixed) objLR.Type = proposal.DriveType;
				else if (objLR.Type == VirtualDriveImportOptions.WebDav && !Settings.AllowImportAsWebDrive) objLR.Type = Business.VirtualDrive.vDriveFactory.autoDetect();
				if (objLR.Type == VirtualDriveImportOptions.None) objLR.Type = Business.VirtualDrive.vDriveFactory.autoDetect();
				// An empty mount point becomes the first unused drive letter on Windows, or a
				// mount folder named after the label elsewhere. If no drive letter is free, the
				// empty value fails the format check below.
				if (string.IsNullOrEmpty(pPreferredMountPoint))
				{
					if (CurrentEnvironment.Platform == OSPlatform.Windows)
					{
						List<string> unusedDriveLetters = LocalReplicaTask.getInstance().getUnusedDriveLetters();
						if (unusedDriveLetters.Count > 0) pPreferredMountPoint = unusedDriveLetters[0];
					}
					else
					{
						pPreferredMountPoint = IO.Filesystem.Filesystem.Instance.GetMountDir(pWs.Label);
					}
				}
				if (Drive.ValidFormat(pPreferredMountPoint))
				{
					objLR.PreferredPath = pPreferredMountPoint;
				}
				else return;
				// For workspace "ws1" this gives <DataDir>/ws1.sparseimage for MacSparseImage
				// replicas and <DataDir>/ws1.img for every other type.
				objLR.DataLocation = GetDataLocationName(pWs, objLR.Type);
				Synchronizer iSynchronizer = SynchronizerFactory.getInstance().Create();
				string text = string.Format("{0}{1}{2}", BelnoZo.Business.Settings.ArchivesDir, Path.DirectorySeparatorChar, pWs.Name);
				while (Directory.Exists(text))
				{
					try
					{
						Directory.Delete(text);
						break;
					}
					catch (Exception) { }
					text += "-2";
				}
				iSynchronizer.WorkspaceArchiveDir = text;
				iSynchronizer.LocalRootAlias = string.Format("//{0}/{1}", BelnoZo.Business.Settings.LocationID.ToString(), pWs.Name).Replace("\\", "/");
				pWs.SynchronizerID = iSynchronizer.ID;
				pWs.FullSyncStatus = FullSyncState.Normal;
				this.LocalReplicaFactory.Update(objLR);
				SynchronizerFactory.getInstance().Update(iSynchronizer);
				BelnoZo.Business.WorkspaceFactory.getInstance().Update(pWs);
				string key = KeyGenerator.getKey();
				AclTask.getInstance().ActivateAcls(pWs, key);
				objLR.Key = key;
				objLR.Create();
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				pWs.Status = DriveState.Initialized;
			}

		}

		/// <summary>
		/// XML containing a Fileservers/Fileserver node is parsed as an API response, anything else
		/// with the plain parser. The new access entry links the account and workspace in the
		/// Created state, and all three records are saved.
		/// </summary>
		public Workspace CreateFromXml(XmlNode pXml, Account pAccount)
		{
			Workspace workspace = null;
			if (pXml.SelectSingleNode("Fileservers/Fileserver") != null)
			{
				workspace = BelnoZo.Business.WorkspaceFactory.getInstance().createFromApiXml(pXml);
			}
			else
			{
				workspace = BelnoZo.Business.WorkspaceFactory.getInstance().createFromXml(pXml);
			}
			workspace.FullSyncStatus = FullSyncState.Normal;
			LocalReplica objLR = this.LocalReplicaFactory.getByWorkspace(workspace);
			Acl objAcl = AclFactory.Create();
			objAcl.AccountID = pAccount.ID;
			objAcl.WorkspaceID = workspace.ID;
			objAcl.Status = AclState.Created;
			this.LocalReplicaFactory.Update(objLR);
			BelnoZo.Business.WorkspaceFactory.getInstance().Update(workspace);
			AclFactory.Update(objAcl);
			return workspace;
		}

		/// <summary>
		/// Every initialized workspace gets AutoReConnect set before Connect, so a later Disconnect
		/// keeps its sync timer running.
		/// </summary>
		public void ConnectAll()
		{
			List<Workspace> initialized = BelnoZo.Business.WorkspaceFactory.getInstance().getInitialized();
			if (initialized.Count > 0)
			{
				foreach (Workspace workspace in initialized)
				{
					workspace.AutoReConnect = true;
					this.Connect(workspace);
				}
			}
		}

		/// <summary>
		/// Chooses the image extension from the replica type and places the file under DataDir with
		/// the workspace name.
		/// </summary>
		private string GetDataLocationName(Workspace pWs, VirtualDriveImportOptions type)
		{
			var extension = type == VirtualDriveImportOptions.MacSparseImage ? "sparseimage" : "img";
			return string.Format("{0}{1}{2}.{3}", new object[] { Settings.DataDir, Path.DirectorySeparatorChar, pWs.Name, extension });
		}

		public bool CleanupLocalAndRemoteUnisonArchives(Workspace pWorkspace, Account pAccount, Synchronizer pSynchronizer)
		{
			// The non-short-circuit & runs all three cleanup steps even when an earlier one fails.
			// The result is true only if every step succeeded.
			return SetLocalPathAliasToWorkspaceName(pWorkspace, pSynchronizer) & DestroyOldRemoteArchives(pWorkspace, pAccount) & DestroyOldLocalArchives(pSynchronizer);
		}

		/// <summary>
		/// Resets the synchronizer's alias to "//&lt;LocationID&gt;/&lt;name&gt;" and saves it. Any
		/// failure is reported and returns false.
		/// </summary>
		public static bool SetLocalPathAliasToWorkspaceName(Workspace pWorkspace, Synchronizer pSynchronizer)
		{
			try
			{
				pSynchronizer.LocalRootAlias = string.Format("//{0}/{1}", Settings.LocationID.ToString(), pWorkspace.Name).Replace("\\", "/");
				SynchronizerFactory.getInstance().Update(pSynchronizer);
			}
			catch (Exception ex)
			{
				Singleton<ErrorReportManager>.Instance.Report(LogCode.ND_INIT, "Failed to reset LocalRootAlias", ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Without an account no request is sent and true is returned. Only failures raised while
		/// creating or sending the asynchronous request are reported here.
		/// </summary>
		private static bool DestroyOldRemoteArchives(Workspace pWorkspace, Account pAccount)
		{
			try
			{
				if (pAccount != null)
				{
					Business.API.ApiTaskFactory.getInstance().CreateRemoveArchiveApiTask(pAccount, pWorkspace).sendAsync();
				}
			}
			catch (Exception ex)
			{
				Singleton<ErrorReportManager>.Instance.Report(LogCode.ND_CREATE_DRIVE, "Failed to remove remote archives", ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Deletes the synchronizer's archive folder with all its contents if it exists.
		/// </summary>
		private static bool DestroyOldLocalArchives(Synchronizer pSynchronizer)
		{
			try
			{
				if (Directory.Exists(pSynchronizer.WorkspaceArchiveDir))
				{
					Directory.Delete(pSynchronizer.WorkspaceArchiveDir, true);
				}
			}
			catch (Exception ex)
			{
				Singleton<ErrorReportManager>.Instance.Report(LogCode.ND_CREATE_DRIVE, "Failed to remove local archives", ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Registers the workspace under its ID, with its label, the branded app name, an icon URL
		/// built from settings and the replica's current path as the root.
		/// </summary>
		private void RegisterDriveAsCloudStorage(Workspace workspace)
		{
			Utilities.CloudStorage.RegisterDriveAsCloudStorage(
				workspace.ID.ToString(),
				workspace.Label,
				BelnoZo.Branding.BrandSettings.AppName,
				$"{Settings.MyDorneVioUrl}/branding/img/{Settings.BrandingID}/AppIcon.png",
				Settings.CustomerSupportUrl,
				Settings.MyDorneVioUrl,
				LocalReplicaFactory.getByWorkspace(workspace).CurrentPath,
				Settings.AssemblyLocation()
			);
		}

		private void RemoveDriveAsCloudStorage(Workspace workspace)
		{
			Utilities.CloudStorage.RemoveDriveAsCloudStorage(
				workspace.ID.ToString()
			);
		}

		/// <summary>
		/// Loads the key of the highest-permission logged-on account into the replica before
		/// resizing. Any failure is logged and rethrown to the caller.
		/// </summary>
		public void Resize(Workspace pWorkspace, int sizeInGB)
		{
			try
			{
				LocalReplica objLR = LocalReplicaFactory.getByWorkspace(pWorkspace);
				Account account = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(pWorkspace);
				if (account == null)
				{
					Singleton<ErrorReportManager>.Instance.Report(LogCode.ND_WORKSPACE_TASK_NO_LOGGEDON_USERS, "Error in getLoggedOnWithHighestPermissionsForWorkspace: There is no account logged on with permissions for " + pWorkspace.Label + ". This should never happen!! If it does, there is something wrong with the database!!");
				}
				Acl acl = AclFactory.getByAccountAndWorkspace(account, pWorkspace);
				objLR.Key = acl.WorkspaceKey;
				objLR.Resize(pWorkspace, sizeInGB);
			}
			catch (Exception ex)
			{
				this.log.Error("Resizing vdrinve failed", ex);
				throw;
			}
		}

		/// <summary>
		/// Loads the key from the highest-permission logged-on account's entry in the same way
		/// before compacting. Failures are logged and rethrown.
		/// </summary>
		public void Compact(Workspace pWorkspace)
		{
			try
			{
				LocalReplica objLR = LocalReplicaFactory.getByWorkspace(pWorkspace);
				Account account = AccountFactory.getLoggedOnWithHighestPermissionsForWorkspace(pWorkspace);
				if (account == null)
				{
					Singleton<ErrorReportManager>.Instance.Report(LogCode.ND_WORKSPACE_TASK_NO_LOGGEDON_USERS, "Error in getLoggedOnWithHighestPermissionsForWorkspace: There is no account logged on with permissions for " + pWorkspace.Label + ". This should never happen!! If it does, there is something wrong with the database!!");
				}
				Acl acl = AclFactory.getByAccountAndWorkspace(account, pWorkspace);
				objLR.Key = acl.WorkspaceKey;
				objLR.Compact(pWorkspace);
			}
			catch (Exception ex)
			{
				this.log.Error("Compacting vdrinve failed", ex);
				throw;
			}
		}

		/// <summary>
		/// Any error while asking the replica is logged and answered with false.
		/// </summary>
		public bool IsResizable(Workspace pWs)
		{
			try
			{
				LocalReplica objLR = LocalReplicaFactory.getByWorkspace(pWs);
				return objLR.IsResizable(pWs);
			}
			catch (Exception ex)
			{
				this.log.Error("Error checking whether vdrive is resizable failed", ex);
				return false;
			}
		}

		/// <summary>
		/// Any error while asking the replica is logged and answered with false.
		/// </summary>
		public bool IsCompactable(Workspace pWs)
		{
			try
			{
				LocalReplica objLR = LocalReplicaFactory.getByWorkspace(pWs);
				return objLR.IsCompactable(pWs);
			}
			catch (Exception ex)
			{
				this.log.Error("Error checking whether vdrive is compactable failed", ex);
				return false;
			}
		}
	}
}
