namespace ShellExtension.Data
{
    /// <summary>
    /// What a context-menu message asks for or answers. Names differ between senders and
    /// listeners (Synchronize/SyncNow, SendLink/Link, Unlock/UnLock); each is its own value, as
    /// the messages travel as XML by name.
    /// </summary>
    public enum ContextEventType
    {
        CreateDirectory,
        Synchronize,
        SyncNow,
        Sync,
        Disconnect,
        Connect,
        Resolve,
        GetLink,
        CopyLink,
        SendLink,
        Link,
        Invite,
        ShareFolder,
        CreateSharedFolder,
        AddIgnore,
        RemoveIgnore,
        Ignore,
        Lock,
        Unlock,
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
