namespace BelnoZo.Presentation.Interfaces
{
    /// <summary>
    /// PersonalFileserver is 0 and therefore the default.
    /// </summary>
    public enum GUIWorkspaceType : byte
    {
        PersonalFileserver, TeamFileserver
    }
}
