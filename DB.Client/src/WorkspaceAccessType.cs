/*
 * The access a workspace grants: read-only, read-write, or none.
 */
namespace DB.Client {
    public enum WorkspaceAccessType {
        ReadOnly,
        ReadWrite,
        None
    }
}
