/*
 * Byte-backed workspace kinds, passed when workspaces are listed for activation or import.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public enum GUIWorkspaceType : byte
    {
        PersonalFileserver, TeamFileserver,
        // Names the callers (068) use.
        CONTAINER_AND_FILES, DESKSHARE, Generic, Personal,
    }
}
