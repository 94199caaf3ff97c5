/*
 * Keeps one workspace's in-memory path permission store in step with the client database and the
 * file system access filter. Load reads the workspace's permission rows through ClientPermission
 * into the store, retrying on failure, then refreshes logged-on status and applies filters.
 * Changes arrive either directly through Update, under a lock shared by all instances, or queued
 * through UpdateDelayed, whose queue hands them back in batches to OnDelayElapsed. HandleChanges
 * applies each batch to the store, writes adds and updates to the database, deletes what the
 * store's cleanup drops, reapplies filters and raises Changed with a result that AlterResult
 * widens to cover affected child permissions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using AccessControl.Access;
using AccessControl.Path;
using DB.Client.Entity;
using DB.Client.UoW;
using IO.Filesystem;
using IO.Path;
using Logging;
using DaldeNor;
using SyncLib.DB;

namespace AccessControl.Client.Path
{
    /// <summary>
    /// Updates the <see cref="PathPermissions"/> based on changes detected.
    /// </summary>
    public class PathPermissionUpdater : IPathPermissionUpdater
    {
        /// <summary>
        /// Static, so delayed batches from every workspace's updater run one at a time. Both
        /// OnDelayElapsed and direct Update calls take it.
        /// </summary>
        private static readonly object UpdateLock = new object();
        private readonly ILog log = LogManager.GetClassLogger(typeof(PathPermissionUpdater));
        private bool disposed;
        /// <summary>
        /// Selects the workspace row in Load and is passed to the AccessFilter built by
        /// ActivateAccessFilter.
        /// </summary>
        private string workspaceName;
        private double delaySeconds;
        private IAccountIDProvider accountIdProvider;
        /// <summary>
        /// Stays null until ActivateAccessFilter runs; until then ApplyAccesFilters and
        /// RemoveAccesFilters only refresh logged-on status.
        /// </summary>
        private IAccessFilter accessFilter;
        private IRelativePathFactory pathFactory;
        /// <summary>
        /// Collects changes from UpdateDelayed and returns them as a batch through DelayElapsed,
        /// which Initialize wires to OnDelayElapsed.
        /// </summary>
        private DelayedQueueComponent<PermissionData> dataDelay;

        /// <inheritdoc/>
        public event EventHandler<LoadedEventArgs> Loaded;

        /// <inheritdoc/>
        public event EventHandler<PermissionsUpdatedEventArgs> Changed;

        /// <inheritdoc/>
        public bool IsLoaded => loadState == LoadState.Loaded;

        /// <summary>
        /// Moves from NotLoaded to Loading during Load, then ends at Loaded on success or Exception
        /// once every retry has failed.
        /// </summary>
        private LoadState loadState { get; set; }

        /// <inheritdoc/>
        public IEnumerable<LoadStateResult> LoadingState
        {
            get
            {
                // A new single-entry list is built on each read, reporting this type and its
                // current load state.
                return new List<LoadStateResult>() { new LoadStateResult() { Type = GetType(), State = loadState } };
            }
        }

        /// <summary>
        /// The underlying <see cref="IPathPermissions"/>.
        /// </summary>
        public IPathPermissions PathPermissionInstance { get; private set; }

        /// <summary>
        /// The updater is usable at once but holds no permissions until Load or LoadAsync runs.
        /// </summary>
        public PathPermissionUpdater(string workspaceName, IRelativePathFactory pathFactory, IAccountIDProvider accountIdProvider, double delaySeconds)
        {
            Initialize(workspaceName, pathFactory, accountIdProvider, delaySeconds);
        }

        private void Initialize(string workspaceName, IRelativePathFactory pathFactory, IAccountIDProvider accountIdProvider, double delaySeconds)
        {
            this.workspaceName = workspaceName;
            this.pathFactory = pathFactory;
            this.delaySeconds = delaySeconds;
            this.accountIdProvider = accountIdProvider;
            // The store is created once here; Load clears and refills it rather than replacing it.
            PathPermissionInstance = new PathPermissions(pathFactory);
            dataDelay = new DelayedQueueComponent<PermissionData>() { ProcessChangesDelay = delaySeconds };
            Subscibe();
        }

        /// <summary>
        /// Finalizer. Calls <see cref="Dispose(bool)"/> with false.
        /// </summary>
        ~PathPermissionUpdater()
        {
            // With disposing false, Dispose only marks the instance disposed and leaves the queue
            // subscription and queue untouched.
            Dispose(false);
        }

        private void Subscibe()
        {
            dataDelay.DelayElapsed += OnDelayElapsed;
        }

        private void Unsubscribe()
        {
            dataDelay.DelayElapsed -= OnDelayElapsed;
        }

        /// <inheritdoc/>
        public void ActivateAccessFilter(IPathFactory pathFactory, IFilesystemAccessibility filesystemAccessibility)
        {
            this.accessFilter = new AccessFilter(workspaceName, pathFactory, filesystemAccessibility);
        }

        /// <inheritdoc/>
        public void Load()
        {
            Load(5);
        }

        /// <summary>
        /// Load() passes 5, so up to six attempts are made: the first call plus retries at 4, 3, 2,
        /// 1 and 0, with the error path taken when the call with 0 also throws.
        /// </summary>
        private void Load(int pRetries = 5)
        {
            var watch = new Stopwatch();
            try
            {
                loadState = LoadState.NotLoaded;
                watch.Start();
                // Clearing at the start of every attempt drops whatever a failed earlier attempt
                // had already added.
                PathPermissionInstance.Clear();
                loadState = LoadState.Loading;
                using (var unitOfWork = new ClientRoamingUnitOfWork())
                {
                    unitOfWork.Permissions.GetAll().ToList();
                    var workspace = unitOfWork.Workspaces.Find(w => w.Name == workspaceName).FirstOrDefault();
                    // The Select is lazy, so each ClientPermission is built while SetRange
                    // enumerates the rows inside this unit of work; a malformed ID or enum name
                    // throws there and sends Load to the retry path.
                    var data = unitOfWork.Permissions.Find(p => p.WorkspaceID.ToLower() == workspace.ID.ToString().ToLower())
                          .Select(p => {
                              var permission = new ClientPermission(pathFactory, p);
                              return new PermissionData
                              {
                                  AccountID = permission.AccountID,
                                  Permission = new PermissionInfo(permission)
                              };
                          });
                    data.ToList();
                    SetRange(data);
                }

                UpdateLoggedOnstatus();
                ApplyAccesFilters();
                watch.Stop();
                loadState = LoadState.Loaded;
                // A null exception in the event args marks success; the error path passes the
                // caught exception instead.
                Loaded?.Invoke(this, new LoadedEventArgs(watch.Elapsed, null));
            }
            catch (Exception e)
            {
                if (pRetries > 0)
                {
                    log?.Debug($"Loading PathPermissionsCache failed. Retries left: {pRetries - 1}", e);
                    Load(pRetries - 1);
                }
                else
                {
                    log?.Error("Error loading PathPermissionsCache. Retries failed", e);
                    loadState = LoadState.Exception;
                    Loaded?.Invoke(this, new LoadedEventArgs(watch.Elapsed, e));
                }
            }
        }

        /// <inheritdoc/>
        public void SetAccountLoggedOnStatus(Guid accountID, bool status)
        {
            // ApplyAccesFilters reloads status from the account provider, so for any account the
            // provider lists as logged on or off, its answer replaces the value set here.
            PathPermissionInstance.SetAccountLoggedOnStatus(accountID, status);
            ApplyAccesFilters();
        }

        /// <inheritdoc/>
        public void SetAccountLoggedOnStatus(IEnumerable<Guid> accountIDs, bool status)
        {
            foreach (var id in accountIDs)
            {
                PathPermissionInstance.SetAccountLoggedOnStatus(id, status);
            }

            ApplyAccesFilters();
        }

        /// <inheritdoc/>
        public async Task LoadAsync()
        {
            await Task.Run(() => { Load(); });
        }

        /// <inheritdoc/>
        public void Set(PermissionData data)
        {
            // Adds to the in-memory store only: no database write, no lock, no filter refresh and
            // no Changed event, unlike Update.
            PathPermissionInstance.AddPermission(data.AccountID, data.Permission.Permission);
        }

        /// <inheritdoc/>
        public void SetRange(IEnumerable<PermissionData> dataList)
        {
            foreach (var data in dataList)
            {
                PathPermissionInstance.AddPermission(data.AccountID, data.Permission.Permission);
            }
        }

        /// <inheritdoc/>
        public void UpdateDelayed(PermissionData data)
        {
            // Nothing is applied here; the change waits in the queue until it comes back through
            // OnDelayElapsed.
            dataDelay.AddChange(data);
        }

        /// <inheritdoc/>
        public void UpdateDelayed(IEnumerable<PermissionData> dataList)
        {
            foreach (var data in dataList)
            {
                dataDelay.AddChange(data);
            }
        }

        /// <inheritdoc/>
        public PermissionUpdateResult RemoveAccount(Guid accountID)
        {
            // The list is built once so the same removed permissions feed the ID list, the
            // database removal and the result.
            var removedPermission = PathPermissionInstance.RemoveAccount(accountID).ToList();

            // IDs are lowercased because RemoveIdsFromDatabase compares them with lowercased
            // entity IDs.
            var removedPermissionStrings = removedPermission.Select(p => p.Permission.ToEntity().ID.ToLower()).ToList();

            ApplyAccesFilters();
            RemoveIdsFromDatabase(removedPermissionStrings);

            PermissionUpdateResult result = new PermissionUpdateResult
            {
                New = new List<PermissionInfo>(),
                Updated = new List<AddOrUpdateResult>(),
                Removed = removedPermission
            };

            // Only Removed is filled, so AlterResult can only drop removals or add unchanged child
            // entries to Updated.
            result = AlterResult(result);

            if (ChangesDetected(result))
            {
                Changed?.Invoke(this, new PermissionsUpdatedEventArgs(result));
            }

            return result;
        }

        /// <inheritdoc/>
        public PermissionUpdateResult Update(PermissionData data)
        {
            // Shares the static lock with OnDelayElapsed, so a direct update never runs alongside
            // a delayed batch from any workspace.
            lock (UpdateLock)
            {
                return HandleChanges(new List<PermissionData>() { data });
            }
        }

        /// <inheritdoc/>
        public PermissionUpdateResult Update(IEnumerable<PermissionData> dataList)
        {
            lock (UpdateLock)
            {
                return HandleChanges(dataList);
            }
        }

        /// <inheritdoc/>
        public void ApplyAccesFilters()
        {
            UpdateLoggedOnstatus();
            accessFilter?.AddFilter(PathPermissionInstance);
        }

        /// <inheritdoc/>
        public void RemoveAccesFilters()
        {
            UpdateLoggedOnstatus();
            accessFilter?.RemoveFilter();
        }

        /// <summary>
        /// Logged-off accounts are marked first and logged-on ones second, so an ID the provider
        /// returns in both lists ends up logged on.
        /// </summary>
        private void UpdateLoggedOnstatus()
        {

            List<Guid> loggedOnAccounts = accountIdProvider.GetLoggedOnAccountIDs().ToList();
            List<Guid> loggedOffAccounts = accountIdProvider.GetLoggedOffAccountIDs().ToList();
            PathPermissionInstance.SetAccountLoggedOnStatus(loggedOffAccounts, false);
            PathPermissionInstance.SetAccountLoggedOnStatus(loggedOnAccounts, true);
        }

        /// <summary>
        /// The result is dropped here; listeners learn of delayed changes only through the Changed
        /// event raised by HandleChanges.
        /// </summary>
        private void OnDelayElapsed(object sender, DelayedQueueChangedEventArgs<PermissionData> e)
        {
            lock (UpdateLock)
            {
                HandleChanges(e.Changes);
            }
        }

        /// <summary>
        /// Handles all detected changes and applies them.
        /// </summary>
        /// <param name="changes">The changes which have happened.</param>
        private PermissionUpdateResult HandleChanges(IEnumerable<PermissionData> changes)
        {
            var adds = new List<DB.Client.Entity.Permission>();
            var updates = new List<DB.Client.Entity.Permission>();
            var addResults = new List<PermissionInfo>();
            var updatedResults = new List<AddOrUpdateResult>();

            // Every distinct account in the batch is marked dirty before any change is applied;
            // for example, three changes for accounts A, A and B mark A and B once each.
            PathPermissionInstance.SetAccountsDirty(GetAllAccountsFromChanges(changes));

            UpdateLoggedOnstatus();

            foreach (var data in changes)
            {
                // Outcomes other than Add and Update are neither written to the database nor
                // reported in the result.
                var fred = PathPermissionInstance.AddOrUpdatePermission(data.AccountID, data.Permission.Permission);
                if (fred.AddOrUpdate == AddOrUpdateType.Add)
                {
                    adds.Add(fred.Info.Permission.ToEntity() as DB.Client.Entity.Permission);
                    addResults.Add(fred.Info);
                }
                else if (fred.AddOrUpdate == AddOrUpdateType.Update)
                {
                    updates.Add(fred.Info.Permission.ToEntity() as DB.Client.Entity.Permission);
                    updatedResults.Add(fred);
                }
            }

            // Adds and updates go to the database in one unit of work, only after the whole batch
            // has been applied in memory.
            AddOrUpdateToDatabase(adds, updates);

            // Permissions the store's cleanup drops are deleted from the database here; ToList
            // builds the sequence once for the result.
            var removedResults = CleanUpPermissions().ToList();

            ApplyAccesFilters();

            var result = new PermissionUpdateResult
            {
                New = addResults,
                Updated = updatedResults,
                Removed = removedResults
            };
            result = AlterResult(result);

            if (ChangesDetected(result))
            {
                // Changed is raised only when AlterResult leaves at least one new, updated or
                // removed entry.
                Changed?.Invoke(this, new PermissionsUpdatedEventArgs(result));
            }

            return result;
        }

        private bool ChangesDetected(PermissionUpdateResult result)
        {
            return result.New.Count() != 0
                || result.Updated.Count() != 0
                || result.Removed.Count() != 0;
        }

        private List<Guid> GetAllAccountsFromChanges(IEnumerable<PermissionData> changes)
        {
            return changes.Select(c => c.AccountID).Distinct().ToList();
        }

        /// <summary>
        /// An add or update whose path key is empty is dropped unless its account type is ANONYMOUS
        /// or GUEST. Every other kept entry brings each non-empty child permission under its path
        /// into Updated as an unchanged result. A removal with an empty key is dropped while
        /// children remain under it. For example, removing a permission on a path with two child
        /// permissions, one empty, yields one removal and one unchanged update; a child under
        /// several changed paths is listed once per path.
        /// </summary>
        private PermissionUpdateResult AlterResult(PermissionUpdateResult resultToAlter)
        {
            var fixedNews = new List<PermissionInfo>();
            var fixedUpdates = new List<AddOrUpdateResult>();
            var fixedRemoves = new List<PermissionInfo>();

            foreach (var addResult in resultToAlter.New)
            {
                if (string.IsNullOrEmpty(addResult.Path.Key) && addResult.AccountType != AccountType.ANONYMOUS && addResult.AccountType != AccountType.GUEST)
                {
                    continue;
                }

                var childPermission = PathPermissionInstance.GetChildPermissionForPath(addResult.Path).ToList();

                foreach (var child in childPermission)
                {
                    if (child.IsEmpty)
                    {
                        continue;
                    }

                    fixedUpdates.Add(AddOrUpdateResult.GetUnchangedResult(child));
                }

                fixedNews.Add(addResult);
            }

            foreach (var updateResult in resultToAlter.Updated)
            {
                if (string.IsNullOrEmpty(updateResult.Info.Path.Key) && updateResult.Info.AccountType != AccountType.ANONYMOUS && updateResult.Info.AccountType != AccountType.GUEST)
                {
                    continue;
                }

                var childPermission = PathPermissionInstance.GetChildPermissionForPath(updateResult.Info.Path).ToList();

                foreach (var child in childPermission)
                {
                    if (child.IsEmpty)
                    {
                        continue;
                    }

                    fixedUpdates.Add(AddOrUpdateResult.GetUnchangedResult(child));
                }

                fixedUpdates.Add(updateResult);
            }

            foreach (var removedResult in resultToAlter.Removed)
            {
                if (string.IsNullOrEmpty(removedResult.Path.Key) && PathPermissionInstance.HasChildPermissionForPath(removedResult.Path))
                {
                    continue;
                }

                fixedRemoves.Add(removedResult);
                var childPermission = PathPermissionInstance.GetChildPermissionForPath(removedResult.Path).ToList();

                foreach (var child in childPermission)
                {
                    if (child.IsEmpty)
                    {
                        continue;
                    }

                    fixedUpdates.Add(AddOrUpdateResult.GetUnchangedResult(child));
                }
            }

            return new PermissionUpdateResult()
            {
                New = fixedNews,
                Updated = fixedUpdates,
                Removed = fixedRemoves
            };
        }

        /// <inheritdoc/>
        public IEnumerable<PermissionInfo> CleanUpPermissions()
        {
            // CleanUp runs once here, while the Select stays lazy, so each enumeration of the
            // returned sequence builds new PermissionInfo objects.
            var removedPermissions = PathPermissionInstance.CleanUp().Select(p => new PermissionInfo(p));
            var removedPermissionStrings = removedPermissions.Select(p => p.Permission.ToEntity().ID.ToLower()).ToList();
            RemoveIdsFromDatabase(removedPermissionStrings);

            return removedPermissions;
        }

        /// <inheritdoc/>
        public bool IsValid()
        {
            // An updater that has not finished loading, or whose last load ended in Exception, is
            // never valid.
            if (!IsLoaded)
            {
                return false;
            }

            if (PathPermissionInstance == null)
            {
                return false;
            }

            return PathPermissionInstance.HasPermissions();
        }

        /// <summary>
        /// Adds and updates the <see cref="Permission"/>s to the database context.
        /// </summary>
        /// <param name="adds">The <see cref="Permission"/>s to be added.</param>
        /// <param name="updates">The <see cref="Permission"/>s to be updated.</param>
        protected virtual void AddOrUpdateToDatabase(List<DB.Client.Entity.Permission> adds, List<DB.Client.Entity.Permission> updates)
        {
            // One Complete call commits adds and updates together.
            using (var unitOfWork = new ClientRoamingUnitOfWork())
            {
                unitOfWork.Permissions.AddRange(adds);
                unitOfWork.Permissions.UpdateRange(updates);
                unitOfWork.Complete();
            }
        }

        /// <summary>
        /// Remvoe permissions from the database context.
        /// </summary>
        /// <param name="ids">The ID's of the <see cref="Permission"/>s to be removed.</param>
        protected virtual void RemoveIdsFromDatabase(List<string> ids)
        {
            using (var unitOfWork = new ClientRoamingUnitOfWork())
            {
                // Matches entity IDs lowercased against the given list, which callers build from
                // lowercased IDs; an empty list matches nothing, though Complete still runs.
                var removed = unitOfWork.Permissions.Find(p => ids.Any(rp => rp == p.ID.ToLower())).ToList();
                unitOfWork.Permissions.RemoveRange(removed);
                unitOfWork.Complete();
            }
        }

        /// <summary>
        /// Implementation of IDisposable : Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because managed cleanup has already run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// IDisposable implementation.
        /// </summary>
        /// <param name="disposing">If true Dispose will Dispose managed resources too. If false only unmanaged resources will be disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the first call does any work, so repeated Dispose calls are harmless.
            if (!disposed)
            {
                if (disposing)
                {
                    Unsubscribe();

                    dataDelay.Dispose();
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Pairs an account with the permission it holds; as a struct it is copied when passed, and
        /// an unset instance has an empty Guid and a null Permission.
        /// </summary>
        public struct PermissionData
        {
            public Guid AccountID;
            public PermissionInfo Permission;
        }
    }
}
