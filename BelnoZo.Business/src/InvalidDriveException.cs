using System;

namespace BelnoZo.Business
{
    /// <summary>
    /// Written from its caller (068 SyncTask, which catches it while checking a workspace's drive before a sync and
    /// then disconnects the workspace): a workspace's drive found corrupt.
    /// </summary>
    public class InvalidDriveException : Exception
    {
        public InvalidDriveException(string pMessage) : base(pMessage) { }
    }
}
