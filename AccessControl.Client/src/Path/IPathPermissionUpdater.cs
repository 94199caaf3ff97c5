using System;
using System.Collections.Generic;
using AccessControl.Path;
using IO.Filesystem;
using IO.Path;
using DaldeNor;

namespace AccessControl.Client.Path
{
    /// <summary>
    /// Provides functionality to update the <see cref="IPathPermissions"/> based on observed changes.
    /// </summary>
    public interface IPathPermissionUpdater : IDisposable, ILoadable
    {
        /// <summary>
        /// PathPermission changes.
        /// </summary>
        event EventHandler<PermissionsUpdatedEventArgs> Changed;

        /// <summary>
        /// The underlying <see cref="IPathPermissions"/>.
        /// </summary>
        IPathPermissions PathPermissionInstance { get; }

        /// <summary>
        /// Indicates if the current instance's underlying <see cref="IPathPermissions"/> is valid.
        /// </summary>
        /// <returns>True if valid, false if not.</returns>
        bool IsValid();

        /// <summary>
        /// Applies access filters to the base implementation of <see cref="IFilesystemAccessibility"/>.
        /// </summary>
        void ApplyAccesFilters();

        /// <summary>
        /// Removes access filters to the base implementation of <see cref="IFilesystemAccessibility"/>.
        /// </summary>
        void RemoveAccesFilters();

        /// <summary>
        /// Activates access filtering for the specified path factory.
        /// </summary>
        void ActivateAccessFilter(IPathFactory pathFactory, IFilesystemAccessibility filesystemsOperations);

        /// <summary>
        /// Removes all permission which are not associated to a <see cref="IPath"/>.
        /// </summary>
        /// <returns>All permissions which could not be associated to a <see cref="IPath"/>.</returns>
        IEnumerable<PermissionInfo> CleanUpPermissions();

        /// <summary>
        /// Sets a new <see cref="Permission"/> for an account.
        /// </summary>
        /// <param name="data">The permission data.</param>
        void Set(PathPermissionUpdater.PermissionData data);

        /// <summary>
        /// Removes an account.
        /// </summary>
        PermissionUpdateResult RemoveAccount(Guid accountID);

        /// <summary>
        /// Sets an account as logged on/off.
        /// </summary>
        /// <param name="accountID">The account ID.</param>
        /// <param name="status">True if logged on, false if logged off.</param>
        void SetAccountLoggedOnStatus(Guid accountID, bool status);

        /// <summary>
        /// Sets multiple accounts as logged on/off.
        /// </summary>
        /// <param name="accountIDs">The account ID's.</param>
        /// <param name="status">True if logged on, false if logged off.</param>
        void SetAccountLoggedOnStatus(IEnumerable<Guid> accountIDs, bool status);

        /// <summary>
        /// Sets multiple <see cref="PermissionData"/>.
        /// </summary>
        void SetRange(IEnumerable<PathPermissionUpdater.PermissionData> dataList);

        /// <summary>
        /// Updates the current set <see cref="PermissionData"/>.
        /// </summary>
        PermissionUpdateResult Update(IEnumerable<PathPermissionUpdater.PermissionData> dataList);

        /// <summary>
        /// Updates the current set <see cref="PermissionData"/>.
        /// </summary>
        PermissionUpdateResult Update(PathPermissionUpdater.PermissionData data);

        /// <summary>
        /// Updates the current set <see cref="PermissionData"/> with a clientside timer.
        /// </summary>
        void UpdateDelayed(IEnumerable<PathPermissionUpdater.PermissionData> dataList);

        /// <summary>
        /// Updates the current set <see cref="PermissionData"/> with a clientside timer.
        /// </summary>
         void UpdateDelayed(PathPermissionUpdater.PermissionData data);
     }
}
