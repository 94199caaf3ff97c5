/*
 * Signature for path events, passing the path as a plain string.
 */
namespace BelnoZo.Business.Syncing
{
    public delegate void PathEvent(object sender, string path);
}
