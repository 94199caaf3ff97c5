namespace Sync.Messaging.Enum;

/// <summary>
/// Enumeration of data transfer types
/// </summary>
public enum TransferType
{
    /// <summary>
    /// Binary sends the bytes inside the messages, while Uri hands out download links.
    /// </summary>
    Binary,
    Uri
}
