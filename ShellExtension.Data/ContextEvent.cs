namespace ShellExtension.Data
{
    /// <summary>
    /// What a context-menu message asks for or answers; the messages travel as XML by name, so
    /// the menus (050) send the names the client's listeners (066) handle.
    /// </summary>
    public enum ContextEventType
    {
        CreateDirectory,
        SyncNow,
        Sync,
        Disconnect,
        Connect,
        GetLink,
        CopyLink,
        Link,
        Invite,
        ShareFolder,
        CreateSharedFolder,
        AddIgnore,
        RemoveIgnore,
        Ignore,
        Lock,
        UnLock,
        SyncProblemHandler,
        RequestStatus,
        IsVault,
        ReceiveStatus,
        Notification,
        WidgetHtml,
    }

    /// <summary>
    /// A context-menu request or reply, sent as XML (XmlSerializer) through the message queues;
    /// a reply carries the request's ID and its answer in Response.
    /// </summary>
    public class ContextEventMessage
    {
        public string ID { get; set; }
        public ContextEventType Type { get; set; }
        public string Path { get; set; }
        public string Response { get; set; }
    }
}
