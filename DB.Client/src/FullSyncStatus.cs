/*
 * Three states for a full sync: required, not required, or busy.
 */
namespace DB.Client {
    public enum FullSyncStatus {
        Required,
        NotRequired,
        Busy
    }
}
