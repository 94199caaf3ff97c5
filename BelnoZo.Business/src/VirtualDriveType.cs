/*
 * Lists virtual drive kinds; AutoDetect, the first member, is the enum's default value.
 */
namespace BelnoZo.Business
{
    public enum VirtualDriveType
    {
        AutoDetect,
        Directory,
        EncFS,
        SolFS,
        SolFSV5,
        SolFSForMac,
        WebDAV,
        SparseForMac
    }
}
