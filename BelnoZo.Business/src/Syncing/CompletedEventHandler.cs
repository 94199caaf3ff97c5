/*
 * Signature of the sync completion event, carrying CompletedEventArgs.
 */
namespace BelnoZo.Business.Syncing
{
    public delegate void CompletedEventHandler(object sender, CompletedEventArgs e);
}
