/*
 * Kinds of workspace change that a WorkspaceUpdated event message reports.
 */
namespace Sync.Messaging.Enum
{
    public enum WorkspaceUpdatedType
    {
        DataUpdated,
        Lock,
        UnLock,
        PermissionsUpdated
    }
}
