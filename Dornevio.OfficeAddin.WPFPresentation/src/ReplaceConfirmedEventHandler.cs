/*
 * Delegate for ReplaceConfirmed on IReplaceConfirmationView, receiving the sender and its
 * ReplaceConfirmedEventArgs.
 */
namespace Dornevio.OfficeAddin.WPFPresentation
{
    public delegate void ReplaceConfirmedEventHandler(object source, ReplaceConfirmedEventArgs eventArgs);
}
