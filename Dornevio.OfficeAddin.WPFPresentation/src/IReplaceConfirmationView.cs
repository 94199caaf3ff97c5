/*
 * GetConfirmation returns nothing, so the outcome of a confirmation reaches callers only through
 * ReplaceConfirmed.
 */
namespace Dornevio.OfficeAddin.WPFPresentation
{
    public interface IReplaceConfirmationView
    {
        void GetConfirmation(bool restrictFileSize, int fileSize);
        event ReplaceConfirmedEventHandler ReplaceConfirmed;
    }

}
