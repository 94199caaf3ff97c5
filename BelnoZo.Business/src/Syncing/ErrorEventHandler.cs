/*
 * Signature of sync error events, carrying ErrorEventArgs.
 */
namespace BelnoZo.Business.Syncing
{
    public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
}
