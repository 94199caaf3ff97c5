/*
 * Signature of sync info events, carrying InfoEventArgs.
 */
namespace BelnoZo.Business.Syncing
{
    public delegate void InfoEventHandler(object sender, InfoEventArgs e);
}
