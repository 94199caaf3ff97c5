using System;

namespace AccessControl.Client.Path
{
    /// <summary>
    /// Represents the returned result of the <see cref="PathPermissionUpdater.Changed"/> event.
    /// </summary>
    public class PermissionsUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// The <see cref="PermissionUpdateResult"/>.
        /// </summary>
        public PermissionUpdateResult Result { get; private set; }

        /// <summary>
        /// Carries the result after AlterResult, so Updated may also hold unchanged child
        /// permissions alongside real updates.
        /// </summary>
        public PermissionsUpdatedEventArgs(PermissionUpdateResult result)
        {
            Result = result;
        }
    }
}
