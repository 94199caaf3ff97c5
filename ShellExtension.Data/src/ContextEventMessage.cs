namespace ShellExtension.Data
{
    /// <summary>
    /// What a context-menu click or query asks of the client. The names are those the client's listeners handle
    /// (Shell.ContextMenu); RequestStatus/IsVault are queries answered with ReceiveStatus/IsVault.
    /// </summary>
    public enum ContextEventType
    {
        CreateDirectory,
        SyncNow,
        Disconnect,
        Connect,
        GetLink,
        Link,
        Invite,
        AddIgnore,
        RemoveIgnore,
        Lock,
        UnLock,
        SyncProblemHandler,
        RequestStatus,
        IsVault,
        ReceiveStatus
    }

    /// <summary>
    /// The XML body of a "Context" queue message between the extensions and the client. ID pairs a reply with
    /// its request; Response carries the answer text.
    /// </summary>
    public class ContextEventMessage
    {
        public string ID { get; set; }
        public ContextEventType Type { get; set; }
        public string Path { get; set; }
        public string Response { get; set; }
    }
}
