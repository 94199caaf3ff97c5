/*
 * Keeps an in-memory list of user ignore rules for one named workspace in step with rows in a
 * client store, reached through units of work from an injected provider, and exposes the fixed
 * system ignores alongside them. The constructor runs Initialize, which resolves the workspace ID
 * and loads its rows; that ID is then shared by adding and by the pattern-based filters. Add,
 * update and remove methods write through a fresh unit of work committed by Complete, change the
 * cached list and raise UserIgnoresAdded, UserIgnoresRemoved or UserIgnoresUpdated with the
 * affected items. Pattern queries return the cached rules as regex strings and the system rules as
 * watcher patterns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DB.Client.Entity;
using DB.Client.UoW;
using Ignores;

namespace Client.Ignores
{
    public class ClientIgnores : IIgnores
    {
        /// <summary>
        /// Set by Initialize from the workspace row's string ID; AddUserIgnore stamps it on new
        /// rows, and the pattern-based update and removal use its string form to keep only this
        /// workspace's rows.
        /// </summary>
        private Guid workspaceID;
        private readonly string workspaceName;
        private readonly ISystemIgnores systemIgnores;
        private readonly IClientRoamingUnitOfWorkProvider clientRoamingUnitOfWorkProvider;

        public string WorkspaceName => workspaceName;

        public event EventHandler<UserIgnoresEventArgs> UserIgnoresAdded;

        public event EventHandler<UserIgnoresEventArgs> UserIgnoresRemoved;

        public event EventHandler<UserIgnoresEventArgs> UserIgnoresUpdated;

        /// <summary>
        /// Cached rows of this workspace, filled by Initialize and kept in step by the add, update
        /// and remove methods; GetUserIgnores hands out this same instance.
        /// </summary>
        private readonly List<IUserIgnore> userIgnores = new List<IUserIgnore>();

        public ClientIgnores(string pWorkspaceName, ISystemIgnores pSystemIgnores, IClientRoamingUnitOfWorkProvider pCientRoamingUnitOfWorkProvider)
        {
            workspaceName = pWorkspaceName;
            systemIgnores = pSystemIgnores;
            clientRoamingUnitOfWorkProvider = pCientRoamingUnitOfWorkProvider;
            // Initialize runs inside the constructor, so the store is read as soon as the object
            // exists; no handler can be attached yet, so the event it raises reaches no one at
            // this point.
            Initialize();
        }

        /// <summary>
        /// Builds its own ClientRoamingUnitOfWorkProvider; the other constructor lets a caller
        /// supply the provider.
        /// </summary>
        public ClientIgnores(string pWorkspaceName, ISystemIgnores pSystemIgnores) : this(pWorkspaceName, pSystemIgnores, new ClientRoamingUnitOfWorkProvider())
        {
        }

        internal void Initialize()
        {
            using (var unitOfWork = clientRoamingUnitOfWorkProvider.Get())
            {
                var workspace = unitOfWork.Workspaces.GetByName(workspaceName);
                // Row IDs are strings; new Guid throws FormatException if the workspace ID is not
                // Guid text.
                workspaceID = new Guid(workspace.ID);
                var ignoresForWorkspace = unitOfWork.UserIgnores.GetByWorkspaceID(workspace.ID);
                // Each row becomes a UserIgnore whose constructor parses the stored strings, so
                // one unparsable row makes the whole load throw.
                ignoresForWorkspace.ToList().ForEach(i => userIgnores.Add(new UserIgnore(i)));
                UserIgnoresUpdated?.Invoke(this, new UserIgnoresEventArgs(new List<IUserIgnore>(userIgnores)));
            }
        }

        public void ForceNotification()
        {
            // Raises UserIgnoresUpdated with a copy of the whole list, so handlers attached after
            // construction can receive the full set; the copy keeps later list changes out of what
            // they hold.
            UserIgnoresUpdated?.Invoke(this, new UserIgnoresEventArgs(new List<IUserIgnore>(userIgnores)));
        }

        public IUserIgnore AddUserIgnore(string pPattern, UserIgnoreType pUserIgnoreType, UnisonIgnoreType pUnisonIgnoreType, bool pActive = true)
        {
            // Active and the enums are stored as text: bool.ToString gives "True" or "False" and
            // enums their member names, which the UserIgnore constructor parses back.
            var newEntity = new DB.Client.Entity.UserIgnore()
            {
                WorkspaceID = workspaceID.ToString(),
                Active = pActive.ToString(),
                Pattern = pPattern,
                Type = pUserIgnoreType.ToString(),
                UnisonType = pUnisonIgnoreType.ToString()
            };
            using (var unitOfWork = clientRoamingUnitOfWorkProvider.Get())
            {
                unitOfWork.UserIgnores.Add(newEntity);
                // The cache and the event change only after Complete returns; if the store call
                // throws, the exception propagates and nothing is added.
                unitOfWork.Complete();
            }
            // The entity's ID is not set in this method, yet UserIgnore parses it as a Guid, so
            // Add or Complete must have filled it in.
            IUserIgnore newUserIgnore = new UserIgnore(newEntity);
            userIgnores.Add(newUserIgnore);
            UserIgnoresAdded?.Invoke(this, new UserIgnoresEventArgs(new List<IUserIgnore>() { newUserIgnore }));
            return newUserIgnore;
        }

        public IEnumerable<IUserIgnore> GetUserIgnores()
        {
            // Returns the live list, not a copy: callers see later changes, and enumerating it
            // while this object adds or removes items throws InvalidOperationException.
            return userIgnores;
        }

        public IEnumerable<ISystemIgnore> GetSystemIgnores()
        {
            return systemIgnores.GetAll();
        }

        public IEnumerable<string> GetUserIgnorePatterns()
        {
            // Deferred: each enumeration converts the current patterns through GetRegexPattern,
            // which uses Wildcard.WildcardToRegex.
            return GetUserIgnores().Select(i => i.GetRegexPattern());
        }

        public IEnumerable<string> GetSystemIgnorePatterns()
        {
            return GetSystemIgnores().Select(i => i.FSWatcherPattern);
        }

        /// <summary>
        /// Matches exact, case-sensitive pattern text and returns the first hit; the out value is
        /// null when there is none.
        /// </summary>
        public bool TryGetUserIgnore(string pPattern, out IUserIgnore pUserIgnore)
        {
            pUserIgnore = userIgnores.Find(i => i.Pattern == pPattern);
            return pUserIgnore != null;
        }

        public bool UpdateUserIgnore(string pPattern, bool pActive)
        {
            var foundEntities = new List<DB.Client.Entity.UserIgnore>();
            try
            {
                using (var unitOfWork = clientRoamingUnitOfWorkProvider.Get())
                {
                    // The store query selects by pattern only; rows of other workspaces are
                    // dropped in memory, comparing IDs without regard to case so stored IDs in
                    // either case match the lowercase Guid.ToString text. Each match is updated
                    // and all are committed by one Complete.
                    foundEntities = unitOfWork.UserIgnores.Find(u => u.Pattern == pPattern).AsEnumerable().Where(u => string.Equals(u.WorkspaceID, workspaceID.ToString(), StringComparison.OrdinalIgnoreCase)).ToList();
                    if (foundEntities.Any())
                    {
                        foundEntities.ForEach(u =>
                        {
                            u.Active = pActive.ToString();
                            unitOfWork.UserIgnores.Update(u);
                        });
                        unitOfWork.Complete();
                    }
                }
                // Cached items are matched by pattern alone, which is enough because they come
                // only from Initialize or AddUserIgnore and so belong to this workspace.
                var foundIgnores = userIgnores.Where(u => u.Pattern == pPattern).ToList();
                foundIgnores.ForEach(u => u.SetActive(pActive));
                UserIgnoresUpdated?.Invoke(this, new UserIgnoresEventArgs(foundIgnores));
                // True is returned even when nothing matched, after an event with an empty list;
                // any exception in the block is caught and turned into false.
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool UpdateUserIgnore(Guid pID, bool pActive)
        {
            DB.Client.Entity.UserIgnore foundEntity = null;
            try
            {
                using (var unitOfWork = clientRoamingUnitOfWorkProvider.Get())
                {
                    // Get takes the ID as Guid.ToString text, lowercase with hyphens.
                    foundEntity = unitOfWork.UserIgnores.Get(pID.ToString());
                    if (foundEntity != null)
                    {
                        foundEntity.Active = pActive.ToString();
                        unitOfWork.UserIgnores.Update(foundEntity);
                        unitOfWork.Complete();
                    }
                }
                var foundIgnore = userIgnores.Find(i => i.ID.ToString() == foundEntity.ID);
                if (foundIgnore != null)
                {
                    foundIgnore.SetActive(pActive);
                }
                UserIgnoresUpdated?.Invoke(this, new UserIgnoresEventArgs(new List<IUserIgnore> () { foundIgnore }));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike the update methods, exceptions from the store propagate here. The result is true
        /// only when at least one row of this workspace had the pattern; then every cached item
        /// with that pattern is removed and reported in one event.
        /// </summary>
        public bool RemoveUserIgnore(string pPattern)
        {
            var foundEntities = new List<DB.Client.Entity.UserIgnore>();
            using (var unitOfWork = clientRoamingUnitOfWorkProvider.Get())
            {
                foundEntities = unitOfWork.UserIgnores.Find(u => u.Pattern == pPattern).AsEnumerable().Where(u => string.Equals(u.WorkspaceID, workspaceID.ToString(), StringComparison.OrdinalIgnoreCase)).ToList();
                if (foundEntities.Any())
                {
                    unitOfWork.UserIgnores.RemoveRange(foundEntities);
                    unitOfWork.Complete();
                }
            }
            if (foundEntities.Any())
            {
                var removedIgnores = userIgnores.Where(u => u.Pattern == pPattern).ToList();
                removedIgnores.ForEach(i => userIgnores.Remove(i));
                UserIgnoresRemoved?.Invoke(this, new UserIgnoresEventArgs(removedIgnores));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true and raises the event only when Get found a row; the row is deleted and
        /// committed before the cache entry is dropped.
        /// </summary>
        public bool RemoveUserIgnore(Guid pID)
        {
            DB.Client.Entity.UserIgnore foundEntity = null;
            using (var unitOfWork = clientRoamingUnitOfWorkProvider.Get())
            {
                foundEntity = unitOfWork.UserIgnores.Get(pID.ToString());
                unitOfWork.UserIgnores.Remove(foundEntity);
                unitOfWork.Complete();
            }
            if (foundEntity != null)
            {
                var removedUserIgnore = userIgnores.Find(i => i.ID.ToString() == foundEntity.ID);
                userIgnores.Remove(removedUserIgnore);
                UserIgnoresRemoved?.Invoke(this, new UserIgnoresEventArgs(new List<IUserIgnore>() { removedUserIgnore }));
                return true;
            }
            return false;
        }

        public bool RemoveUserIgnores(IEnumerable<IUserIgnore> pUserIgnores)
        {
            var removedIgnores = new List<IUserIgnore>();
            // Copied first because pUserIgnores may be the live list from GetUserIgnores, which
            // the loop shrinks; enumerating that list directly would throw.
            var ignoresToRemove = pUserIgnores.ToList();
            using (var unitOfWork = clientRoamingUnitOfWorkProvider.Get())
            {
                foreach (var userIgnore in ignoresToRemove)
                {
                    var foundEntity = unitOfWork.UserIgnores.Get(userIgnore.ID.ToString());
                    if (foundEntity != null)
                    {
                        unitOfWork.UserIgnores.Remove(foundEntity);
                        userIgnores.Remove(userIgnore);
                        removedIgnores.Add(userIgnore);
                    }
                }
                // All deletions share this unit of work and are committed together by this one
                // Complete.
                unitOfWork.Complete();
            }
            UserIgnoresRemoved?.Invoke(this, new UserIgnoresEventArgs(removedIgnores));
            // True only when every passed item had a row: passing 3 items of which 2 are found
            // deletes 2, reports those 2 and returns false. The event is raised even when nothing
            // was removed.
            if (removedIgnores.Count == ignoresToRemove.Count)
            {
                return true;
            }
            return false;
        }

        public IEnumerable<IUserIgnore> RemoveAllUserIgnores()
        {
            using (var unitOfWork = clientRoamingUnitOfWorkProvider.Get())
            {
                // Iterating userIgnores directly works because the loop leaves the list unchanged;
                // cached items without a row are skipped in the store but still cleared below.
                foreach (var userIgnore in userIgnores)
                {
                    var foundEntity = unitOfWork.UserIgnores.Get(userIgnore.ID.ToString());
                    if (foundEntity != null)
                    {
                        unitOfWork.UserIgnores.Remove(foundEntity);
                    }
                }
                unitOfWork.Complete();
            }
            var removedIgnores = new List<IUserIgnore>(userIgnores);
            userIgnores.Clear();
            UserIgnoresRemoved?.Invoke(this, new UserIgnoresEventArgs(removedIgnores));
            // Returns the snapshot taken before Clear, so the caller keeps the removed items.
            return removedIgnores;
        }

        public bool UpdateUserIgnore(IUserIgnore pUserIgnore)
        {
            var foundUserIgnore = userIgnores.Find(i => i.ID == pUserIgnore.ID);
            if (foundUserIgnore != null)
            {
                DB.Client.Entity.UserIgnore entity = null;
                using (var unitOfWork = clientRoamingUnitOfWorkProvider.Get())
                {
                    entity = unitOfWork.UserIgnores.Get(pUserIgnore.ID.ToString());
                }
                // Calls the ID update when the passed item differs from the cached one (Equals
                // checks workspace, pattern, Active and both types, not ID) or the cached Active
                // differs from the row's. Only Active is passed on. Example: cached Active true,
                // passed false, rest equal, so Equals fails, the row is set to false and true is
                // returned.
                if (!foundUserIgnore.Equals(pUserIgnore) || ((entity != null) && (foundUserIgnore.Active != bool.Parse(entity.Active))))
                {
                    // Its bool result is ignored, so this method returns true even if that update
                    // returns false.
                    UpdateUserIgnore(pUserIgnore.ID, pUserIgnore.Active);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // An unknown ID is added as a new row with a fresh ID, keeping the Active value
                // passed in.
                AddUserIgnore(pUserIgnore.Pattern, pUserIgnore.UserIgnoreType, pUserIgnore.UnisonIgnoreType, pUserIgnore.Active);
            }
            return true;
        }
    }
}
