namespace DB.Client {
    /// <summary>
    /// ACL lifecycle state.
    /// </summary>
    public enum AclState {
        Active,
        Inactive,
        Suspended,
        // The state a new ACL gets before it is applied (029 Acl).
        Pending
    }
}
