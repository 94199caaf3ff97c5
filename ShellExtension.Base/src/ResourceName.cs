/*
 * Names the embedded icons that ResourceProvider loads; each member matches a Resources .ico file
 * of the same name.
 */
namespace ShellExtension.Base
{
    public enum ResourceName
    {
        Disconnected,
        Error,
        Ignored,
        InSync,
        Locked,
        Syncing,
        WaitingForSync,
        Warning,
        Brand
    }
}
