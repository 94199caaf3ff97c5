/*
 * Parameterless completion callback, used by the fetchCompleted event of ISyncInfo.
 */
namespace BelnoZo.Business.Syncing
{
    public delegate void completeDel();
}
