namespace Dornevio.OfficeAddin.Business
{
    /// <summary>
    /// The mail an attachment is added to, as MailItemManager sees it (written from MailItemEventHandler, which
    /// implements it); the attachment objects are the handler's own.
    /// </summary>
    public interface IReplaceAttachmentHelper
    {
        string GetFileName(object attachment);
        long GetFileSize(object attachment);
        void SaveAsFile(object attachment, string destPath);
        bool IsRtfDocument();
    }
}
