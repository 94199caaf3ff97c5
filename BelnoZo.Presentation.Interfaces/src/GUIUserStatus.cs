namespace BelnoZo.Presentation.Interfaces
{
    /// <summary>
    /// Int-backed unlike its sibling enums; Guest is 0 and so the default.
    /// </summary>
    public enum GUIUserStatus
    {
        Guest, Owner,
        // Names the callers (068, 097) use.
        ADMIN, normal, owner,
    }
}
