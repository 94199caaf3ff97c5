/*
 * Signature of sync progress events, carrying ProgressEventArgs.
 */
namespace BelnoZo.Business.Syncing
{
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
