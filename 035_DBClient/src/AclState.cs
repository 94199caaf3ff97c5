namespace DB.Client {
    /// <summary>
    /// ACL lifecycle state.
    /// </summary>
    public enum AclState {
        Active,
        Inactive,
        Suspended
    }
}
