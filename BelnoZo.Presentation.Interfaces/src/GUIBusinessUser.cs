namespace BelnoZo.Presentation.Interfaces
{
    /// <summary>
    /// None (0) is the default, meaning the question was left unanswered.
    /// </summary>
    public enum GUIBusinessUser : byte
    {
        None,
        BusinessUser,
        Personal,
        // Names the callers (068) use.
        Unknown,
    }
}
