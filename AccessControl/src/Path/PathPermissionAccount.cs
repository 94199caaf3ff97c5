/*
 * Per-account state on a path: its permission, whether it is logged on, and a dirty mark that
 * PathPermission uses to decide which accounts CleanUp removes.
 */
using System;

namespace AccessControl.Path
{
    internal class PathPermissionAccount
    {
        public bool LoggedOn { get; private set; }

        public Guid AccountId { get; private set; }
        public IPermission Permission { get; private set; }
        public bool IsDirty { get; private set; }

        public PathPermissionAccount(Guid accountID, IPermission permission)
        {      
            AccountId = accountID;
            Permission = permission;
        }

        public void SetDirty()
        {
            IsDirty = true;
        }

        /// <summary>
        /// Clearing IsDirty first means an account re-sent after being marked dirty is kept; the
        /// merge itself is done by the permission's own Update.
        /// </summary>
        public AddOrUpdateResult Update(IPermission permisson)
        {
            IsDirty = false;
            return Permission.Update(permisson);
        }

        public void SetLoggedOnStatus(bool value)
        {
            LoggedOn = value;
        }

        public override string ToString()
        {
            return $"Account: {AccountId} is {(LoggedOn?string.Empty:"not")} logged on: {Environment.NewLine}\t{Permission.ToString()}";
        }

        public string ToVerboseString()
        {
            return $"Account: {AccountId} is {(LoggedOn ? string.Empty : "not")} logged on: {Environment.NewLine}\t{Permission.ToVerboseString()}";
        }
    }
}
