/*
 * Signature of persistent connection events, carrying the storage API URL involved.
 */
namespace BelnoZo.Business
{
    public delegate void PersistentConnectionEvent(string pStorageApiUrl);
}
